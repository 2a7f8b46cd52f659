// Stand-in for the Unity engine's player loop (stand-in-only class EngineLoop, used by the host and the other stand-ins):
// holds the live objects, runs one frame per Step() (Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of
// frame, destroy queue) and loads scenes through the host's scene table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static string DataFolder;
		public static string ResourcesFolder;
		public static Func<string, bool> SceneBuilder;
		public static Action<string, GameObject> PrefabBuilder; // host's prefab table: fills the placeholder prefab at a Resources path
		public static bool QuitRequested;
		public static event Action BeginFrame;
		public static event Action AfterFixedUpdate;
		public static event Action EndFrame;

		// Scene name <-> index (the build's scene list); the host may fill it, a name loaded that is not in it is added.
		public static List<string> SceneNames = new List<string>();

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		struct PendingDestroy
		{
			public Object obj;
			public float time;
		}

		static readonly List<PendingDestroy> s_DestroyQueue = new List<PendingDestroy>();
		static double s_FixedAccumulator;
		internal static int s_FixedStepCount;
		static bool s_QuitSent;

		public static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.InScene) yield return go;
		}

		internal static string DataPath
		{
			get
			{
				if (string.IsNullOrEmpty(DataFolder))
					DataFolder = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
				Directory.CreateDirectory(DataFolder);
				return DataFolder;
			}
		}

		// ---- one frame ----

		public static void Step()
		{
			Time.s_FrameCount++;
			// Each frame advances the clocks by the fixed Time.FrameStep, so even the real-time
			// clock moves in equal steps; Unity measures the time that actually passed between
			// frames.
			float dt = Time.FrameStep * Time.timeScale;
			if (dt > Time.maximumDeltaTime) dt = Time.maximumDeltaTime;
			Time.s_DeltaTime = dt;
			Time.s_UnscaledDeltaTime = Time.FrameStep;
			Time.s_Time += dt;
			Time.s_UnscaledTime += Time.FrameStep;
			Time.s_Realtime += Time.FrameStep;

			Scenes.ProcessPending();

			Raise(BeginFrame);

			RunStarts();

			s_FixedAccumulator += dt;
			while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedUpdate = true;
				try { RunMessage("FixedUpdate"); }
				finally { Time.s_InFixedUpdate = false; }
				Raise(AfterFixedUpdate);
				s_FixedStepCount++;
				Coroutines.RunPhase(Coroutines.Phase.Fixed);
			}

			RunMessage("Update");
			Invokes.Run();
			Coroutines.RunPhase(Coroutines.Phase.Update);
			RunMessage("LateUpdate");
			Coroutines.RunPhase(Coroutines.Phase.EndOfFrame);

			RunDestroyQueue();

			if (QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
						Messages.CallLifecycle(mb, "OnApplicationQuit");
			}

			Raise(EndFrame);
			Compact();
		}

		static void Raise(Action handlers)
		{
			if (handlers == null) return;
			foreach (Action a in handlers.GetInvocationList())
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void RunStarts()
		{
			// Behaviours that come during a Start also get theirs this frame.
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				Messages.CallLifecycle(mb, "Start");
			}
		}

		static void RunMessage(string message)
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Started || !mb.isActiveAndEnabled) continue;
				Messages.CallLifecycle(mb, message);
			}
		}

		static void Compact()
		{
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Objects.RemoveAll(go => go.m_Destroyed);
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			bool wantGameObject = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.InScene) continue;
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (wantGameObject) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
			foreach (ScriptableObject so in ScriptableObject.s_Instances.ToArray())
				if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
		}

		// Makes a component of the type on the object without any message (the caller sends them).
		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_GameObject = go;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor == null) throw new ArgumentException("AddComponent: " + type.FullName + " has no parameterless constructor");
			try { ctor.Invoke(c, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !go.m_IsTemplate) s_Behaviours.Add(mb);
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if ((object)go == null || go.m_Destroyed || (object)type == null) return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent asking for invalid type " + type.FullName);
				return null;
			}
			if (type == typeof(Transform)) return go.m_Transform;
			if (type.IsDefined(typeof(DisallowMultipleComponent), true))
			{
				Component existing = go.GetComponent(type);
				if ((object)existing != null) return existing;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if ((object)req != null && (object)go.GetComponent(req) == null && !req.IsAbstract)
						AddComponent(go, req);

			Component c = CreateComponent(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && go.activeInHierarchy)
				Activate(mb);
			return c;
		}

		// While a scene is being built, Awake/OnEnable wait until the whole scene is there (as when the engine loads one).
		static int s_DeferDepth;
		static readonly HashSet<MonoBehaviour> s_Deferred = new HashSet<MonoBehaviour>();

		internal static void BeginDeferActivation()
		{
			s_DeferDepth++;
		}

		internal static void EndDeferActivation()
		{
			if (--s_DeferDepth > 0) return;
			if (s_Deferred.Count == 0) return;
			List<MonoBehaviour> todo = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in s_Behaviours)
				if (s_Deferred.Contains(mb)) todo.Add(mb);
			s_Deferred.Clear();
			foreach (MonoBehaviour mb in todo)
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					Activate(mb);
		}

		// Awake (once) and OnEnable of a behaviour whose object is active in the hierarchy.
		static void Activate(MonoBehaviour mb)
		{
			if (s_DeferDepth > 0)
			{
				s_Deferred.Add(mb);
				return;
			}
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.CallLifecycle(mb, "Awake");
			}
			if (mb.isActiveAndEnabled)
				Messages.CallLifecycle(mb, "OnEnable");
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (s_Deferred.Remove(mb))
			{
				// Its Awake/OnEnable had not been sent yet.
				Coroutines.StopAll(mb);
				return;
			}
			if (mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed)
				Messages.CallLifecycle(mb, "OnDisable");
			Coroutines.StopAll(mb);
		}

		// Sends Awake/OnEnable or OnDisable to the objects of 'tree' whose activeInHierarchy changed from 'was'.
		internal static void ActivityChanged(List<GameObject> tree, Dictionary<GameObject, bool> was)
		{
			foreach (GameObject go in tree)
			{
				if (go.m_Destroyed || go.m_IsTemplate) continue;
				bool before = was[go];
				bool now = go.activeInHierarchy;
				if (before == now) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_Destroyed) continue;
					if (now && go.activeInHierarchy) Activate(mb);
					else if (!now) Deactivate(mb);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool before)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || mb.m_Destroyed || (object)mb.m_GameObject == null || mb.m_GameObject.m_IsTemplate) return;
			bool now = mb.isActiveAndEnabled;
			if (before == now) return;
			if (now) Activate(mb);
			else if (mb.m_Awoken && !(s_Deferred.Contains(mb) && s_Deferred.Remove(mb))) Messages.CallLifecycle(mb, "OnDisable");
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float t)
		{
			GameObject go = obj as GameObject;
			if ((object)go != null && t <= 0f)
			{
				if (go.m_DestroyQueued) return;
				go.m_DestroyQueued = true;
			}
			s_DestroyQueue.Add(new PendingDestroy { obj = obj, time = Time.s_Time + (t > 0f ? t : 0f) });
		}

		static void RunDestroyQueue()
		{
			if (s_DestroyQueue.Count == 0) return;
			List<PendingDestroy> due = new List<PendingDestroy>();
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].time <= Time.s_Time + 1e-5f)
				{
					due.Add(s_DestroyQueue[i]);
					s_DestroyQueue.RemoveAt(i);
					i--;
				}
			}
			foreach (PendingDestroy p in due)
				if (!p.obj.m_Destroyed) DestroyNow(p.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && (object)c.m_GameObject != null && !c.m_GameObject.m_IsTemplate)
				{
					if (mb.isActiveAndEnabled) Messages.CallLifecycle(mb, "OnDisable");
					if (mb.m_Awoken) Messages.CallLifecycle(mb, "OnDestroy");
					Coroutines.StopAll(mb);
					Invokes.Cancel(mb, null);
				}
				c.m_Destroyed = true;
				c.OnStandInDestroy();
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
			obj.OnStandInDestroy();
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			root.CollectTree(tree);
			if (!root.m_IsTemplate)
			{
				foreach (GameObject go in tree)
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && !mb.m_Destroyed && mb.isActiveAndEnabled)
							Messages.CallLifecycle(mb, "OnDisable");
					}
				}
				foreach (GameObject go in tree)
				{
					foreach (Component c in go.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb == null || mb.m_Destroyed) continue;
						if (mb.m_Awoken) Messages.CallLifecycle(mb, "OnDestroy");
						Coroutines.StopAll(mb);
						Invokes.Cancel(mb, null);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_Destroyed) continue;
					c.m_Destroyed = true;
					c.OnStandInDestroy();
				}
				go.m_Destroyed = true;
				go.OnStandInDestroy();
			}
			Transform parent = root.m_Transform.m_Parent;
			if ((object)parent != null) parent.m_Children.Remove(root.m_Transform);
		}
	}
}
