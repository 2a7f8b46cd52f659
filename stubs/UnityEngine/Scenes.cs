// Stand-in for the Unity engine's scene loading: a load asked for in a frame happens at the start of the next frame:
// what isn't DontDestroyOnLoad is destroyed (not for an additive load), the host's scene table (EngineLoop.SceneBuilder)
// builds the named scene, and OnLevelWasLoaded(index) goes to every script (not for the first scene). No scene files exist.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scenes
	{
		class Pending
		{
			public string name;
			public bool additive;
			public AsyncOperation op;
		}

		static readonly List<Pending> s_Pending = new List<Pending>();
		internal static string s_LoadedName = string.Empty;
		internal static int s_LoadedIndex = -1;

		internal static bool IsLoading { get { return s_Pending.Count > 0; } }

		internal static int IndexOf(string name)
		{
			return EngineLoop.SceneNames.IndexOf(name);
		}

		internal static string NameOf(int index)
		{
			if (index >= 0 && index < EngineLoop.SceneNames.Count) return EngineLoop.SceneNames[index];
			return null;
		}

		internal static AsyncOperation Request(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogError("Scene to load is empty or not in the build's scene list");
				op.Complete();
				return op;
			}
			s_Pending.Add(new Pending { name = name, additive = additive, op = op });
			return op;
		}

		internal static AsyncOperation Request(int index, bool additive)
		{
			string name = NameOf(index);
			if (name == null)
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
				AsyncOperation op = new AsyncOperation();
				op.Complete();
				return op;
			}
			return Request(name, additive);
		}

		internal static void ProcessPending()
		{
			if (s_Pending.Count == 0) return;
			Pending[] todo = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Pending p in todo)
			{
				if (!p.op.allowSceneActivation)
				{
					p.op.m_Progress = 0.9f;
					s_Pending.Add(p);
					continue;
				}
				Load(p.name, p.additive);
				p.op.Complete();
			}
		}

		static void Load(string name, bool additive)
		{
			if (!EngineLoop.SceneNames.Contains(name)) EngineLoop.SceneNames.Add(name);
			int index = IndexOf(name);
			// The scene the player starts with gets no OnLevelWasLoaded, as in the engine.
			bool first = s_LoadedName.Length == 0;
			if (!additive)
			{
				foreach (GameObject go in EngineLoop.AllGameObjects())
					if ((object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed)
						EngineLoop.DestroyNow(go);
				s_LoadedName = name;
				s_LoadedIndex = index;
				Time.s_LevelLoadTime = Time.s_Time;
			}
			bool built = false;
			EngineLoop.BeginDeferActivation();
			try
			{
				built = EngineLoop.SceneBuilder != null && EngineLoop.SceneBuilder(name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				EngineLoop.EndDeferActivation();
			}
			if (!built)
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			if (!additive && !first)
			{
				foreach (MonoBehaviour mb in EngineLoop.s_Behaviours.ToArray())
				{
					if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
					Messages.SendTo(mb, "OnLevelWasLoaded", index, true);
				}
			}
		}
	}
}
