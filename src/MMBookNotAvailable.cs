/*
 * Shows a popup that, when closed, hides itself and reopens the about-the-books screen after 0.01
 * seconds; Invoke finds ShowAboutTheBooks by its name string.
 */
using UnityEngine;

public class MMBookNotAvailable : MonoBehaviour
{
  #region Public Members
  public AboutTheBooks m_AboutTheBooks;
  #endregion

  #region CustomMethods

  public void ShowPopup()
  {
    this.gameObject.SetActive(true);
  }

  private void ClosePopup()
  {
    this.gameObject.SetActive(false);
    this.Invoke("ShowAboutTheBooks", 0.01f);
  }

  private void ShowAboutTheBooks()
  {
    this.m_AboutTheBooks.gameObject.SetActive(true);
  }

  #endregion
}
