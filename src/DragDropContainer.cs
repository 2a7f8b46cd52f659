/*
 * Empty component with no fields or behaviour; it only marks an object.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Drag & Drop Container")]
public class DragDropContainer : MonoBehaviour
{
}
