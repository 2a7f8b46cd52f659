// Stand-in for the Unity engine (UnityEngine.SceneManagement): scene loading goes through the stand-in's Scenes
// (the host's scene table); no scene files exist.
namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene loading only hands the name or build index and an additive flag to Scenes.Request.
	/// Here a Scene counts as loaded whenever it has a name.
	/// </summary>
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string m_Name;
		internal int m_Index;

		public string name { get { return m_Name; } }
		public bool isLoaded { get { return m_Name != null; } }
	}

	public class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Scenes.Request(sceneName, mode == LoadSceneMode.Additive);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Scenes.Request(sceneBuildIndex, mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Scenes.Request(sceneName, mode == LoadSceneMode.Additive);
		}

	}
}
