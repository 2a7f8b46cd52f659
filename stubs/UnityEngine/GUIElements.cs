// Stand-in for the Unity engine (UnityEngine.Font, GUIText, GUITexture): legacy on-screen text/texture components and
// font assets, kept as plain objects; nothing is drawn.
namespace UnityEngine
{
	public class Font : Object
	{
	}

	public class GUIText : Behaviour
	{
	}

	public class GUITexture : Behaviour
	{
	}
}
