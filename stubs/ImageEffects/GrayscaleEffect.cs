// Stand-in for the Unity standard-assets image effect GrayscaleEffect: a plain camera component switched on and off by
// src/; nothing is drawn.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
}
