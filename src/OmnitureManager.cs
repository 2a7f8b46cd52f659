/*
 * Declares a component whose enable and disable hooks do nothing.
 */
using UnityEngine;
using JsonFx.Json;

public class OmnitureManager : MonoBehaviour
{
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
