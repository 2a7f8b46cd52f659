/*
 * Empty component with no fields or behaviour, attachable in a scene.
 */
using UnityEngine;
public class CourtyardChatBubble : MonoBehaviour { }
