/*
 * Start and Update are empty, so this component adds no behaviour.
 */
using UnityEngine;

public class MMBookDetails : MonoBehaviour
{
  #region UnityMethods

  private void Start()
  {
  }

  private void Update()
  {
  }

  #endregion
}
