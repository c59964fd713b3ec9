// The stand-in engine's host API (not Unity's): Engine.Reset/Frame/Run/Drag/Pause for the start program
// and the tests, and the engine loop behind it: the scene's objects, the messages of the lifecycle
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), deferred Destroy,
// and Time. Frames are a fixed 1/30 s of game time; nothing waits on the wall clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		// Set by Application.Quit.
		public static bool quitRequested;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

		// Destroys every object at once and puts time, input, resources, PlayerPrefs and Random back
		// to the start.
		public static void Reset()
		{
			// newest first, as the objects of the last scene loaded go before those kept from the launch
			GameObject[] all = objects.ToArray();
			for (int i = all.Length - 1; i >= 0; i--)
				if (all[i].transform.parentTransform == null)
					DestroyNow(all[i]);
			objects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			Coroutines.Clear();
			Physics.Clear();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			Random.Reset();
			Application.Reset();
			quitRequested = false;
		}

		// One frame: Start for new behaviours, FixedUpdate steps (each followed by trigger checks),
		// Update, coroutines and Invokes, LateUpdate, end-of-frame coroutines, then pending destroys.
		public static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			Application.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				CallAll("FixedUpdate");
				Physics.CheckTriggers();
			}
			Time.EndFixedSteps();
			CallAll("Update");
			Coroutines.RunFrame();
			CallAll("LateUpdate");
			Coroutines.RunEndOfFrame();
			RunDestroys();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// Runs frames until that much unscaled time has passed.
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		// A mouse press at from, moved to to over a few frames, then released; runs those frames.
		public static void Drag(Vector2 from, Vector2 to)
		{
			const int steps = 5;
			Input.SetMouse(from, true);
			Frame();
			for (int i = 1; i <= steps; i++)
			{
				Input.SetMouse(Vector2.Lerp(from, to, i / (float)steps), true);
				Frame();
			}
			Input.SetMouse(to, false);
			Frame();
		}

		// The phone leaving (true) or coming back to (false) the app: OnApplicationPause(paused) on
		// every behaviour of an active object.
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy)
					Messages.Call(b, "OnApplicationPause", paused);
		}

		internal static void AddObject(GameObject go) { objects.Add(go); }

		// The live GameObjects of the scene, in creation order.
		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < objects.Count; i++)
				if (!objects[i].destroyed)
					yield return objects[i];
		}

		// Whether the transform's name, or its full path, ends with the given name or path.
		internal static bool PathMatches(Transform t, string nameOrPath)
		{
			string[] parts = nameOrPath.Split('/');
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parentTransform)
				if (t == null || t.name != parts[i])
					return false;
			return true;
		}

		// The transform and all below it, depth first, each parent before its children.
		internal static List<Transform> Subtree(Transform root)
		{
			var list = new List<Transform>();
			var stack = new Stack<Transform>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				list.Add(t);
				for (int i = t.children.Count - 1; i >= 0; i--)
					stack.Push(t.children[i]);
			}
			return list;
		}

		internal static Component Create(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				throw new ArgumentException("Can't add component of type " + type.Name);
			return (Component)Activator.CreateInstance(type, true);
		}

		// A component just added to an object of the scene: Awake and OnEnable at once if active.
		internal static void AddComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
				Refresh(b);
			}
		}

		// Registers the behaviours of a freshly copied or built hierarchy, then wakes what is active.
		internal static void AddHierarchy(GameObject root)
		{
			List<Transform> all = Subtree(root.transform);
			foreach (Transform t in all)
			{
				t.gameObject.inScene = true;
				objects.Add(t.gameObject);
				foreach (Component c in t.gameObject.components)
					if (c is MonoBehaviour b)
						behaviours.Add(b);
			}
			UpdateActive(root);
		}

		// Runs Awake, OnEnable and OnDisable down the hierarchy wherever the active state changed.
		internal static void UpdateActive(GameObject go)
		{
			if (go == null || !go.inScene)
				return;
			foreach (Transform t in Subtree(go.transform))
			{
				foreach (Component c in t.gameObject.components.ToArray())
					if (c is Behaviour b)
						Refresh(b);
				if (!t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components)
						if (c is MonoBehaviour m)
							Coroutines.Stop(m, (object)null);
			}
		}

		// Brings one behaviour's lifecycle in line with its object's active state and enabled flag.
		internal static void Refresh(Behaviour b)
		{
			GameObject go = b.owner;
			if (b.destroyed || go == null || !go.inScene)
				return;
			MonoBehaviour m = b as MonoBehaviour;
			if (!b.awoken && go.activeInHierarchy)
			{
				b.awoken = true;
				if (m != null)
					Messages.Call(m, "Awake");
				if (b.destroyed)
					return;
			}
			bool want = b.awoken && go.activeInHierarchy && b.enabled;
			if (want == b.enabledState)
				return;
			b.enabledState = want;
			if (m != null)
				Messages.Call(m, want ? "OnEnable" : "OnDisable");
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.started || b.destroyed || !b.enabledState)
						continue;
					b.started = true;
					any = true;
					if (Messages.Call(b, "Start") is System.Collections.IEnumerator routine)
						Coroutines.Start(b, routine, "Start");
				}
				if (!any)
					return;
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && b.enabledState && !b.destroyed && Messages.Has(b.GetType(), message))
					Messages.Call(b, message);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10 && pendingDestroys.Count > 0; pass++)
			{
				bool any = false;
				foreach (var entry in pendingDestroys.ToArray())
				{
					if (entry.Value > Time.time)
						continue;
					pendingDestroys.Remove(entry);
					any = true;
					if (Object.IsAlive(entry.Key))
						DestroyNow(entry.Key);
				}
				if (!any)
					return;
			}
		}

		// Destroys at once: OnDisable where enabled, then OnDestroy where awoken, then the object and
		// everything under it is gone.
		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (!go.inScene)
				{
					Debug.LogError("Destroying assets is not permitted to avoid data loss.");
					return;
				}
				List<Transform> all = Subtree(go.transform);
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is Behaviour b && b.enabledState)
						{
							b.enabledState = false;
							if (b is MonoBehaviour m && !m.destroyed)
								Messages.Call(m, "OnDisable");
						}
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour m && m.awoken && !m.destroyed)
							Messages.Call(m, "OnDestroy");
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components)
					{
						c.destroyed = true;
						if (c is MonoBehaviour m)
							Coroutines.Stop(m, (object)null);
					}
					t.gameObject.destroyed = true;
				}
				if (go.transform.parentTransform != null)
					go.transform.parentTransform.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				if (c is Behaviour b && b.enabledState)
				{
					b.enabledState = false;
					if (b is MonoBehaviour m)
						Messages.Call(m, "OnDisable");
				}
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken && !mb.destroyed)
						Messages.Call(mb, "OnDestroy");
					Coroutines.Stop(mb, (object)null);
				}
				c.destroyed = true;
				c.owner?.RemoveComponent(c);
			}
			else if (obj != null)
				obj.destroyed = true;
		}

		// Application.LoadLevel: destroys at once every root object that DontDestroyOnLoad did not keep.
		internal static void DestroyScene()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad)
					DestroyNow(go);
		}

		// An exception thrown in a message is printed as Unity's console would, and the frame goes on.
		internal static void Report(Exception e)
		{
			Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message);
			Console.Error.WriteLine(e.StackTrace);
		}
	}

	public static class Time
	{
		static float frameDelta;
		static float scaledTime;
		static float fixedStepTime;
		static bool inFixed;
		static float unscaled;
		static float scale = 1f;
		static float fixedDelta = 0.02f;
		static int frames;

		public static float time { get { return inFixed ? fixedStepTime : scaledTime; } }
		public static float deltaTime { get { return inFixed ? fixedDelta : frameDelta; } }
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static int frameCount { get { return frames; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		public static float fixedDeltaTime
		{
			get { return fixedDelta; }
			set { fixedDelta = Math.Max(0.0001f, value); }
		}

		internal static void Reset()
		{
			frameDelta = scaledTime = fixedStepTime = unscaled = 0f;
			inFixed = false;
			scale = 1f;
			fixedDelta = 0.02f;
			frames = 0;
		}

		internal static void BeginFrame()
		{
			frames++;
			unscaled += Engine.FrameTime;
			frameDelta = Engine.FrameTime * scale;
			scaledTime += frameDelta;
		}

		// Moves to the next FixedUpdate step if the scaled time allows one.
		internal static bool NextFixedStep()
		{
			if (fixedStepTime + fixedDelta > scaledTime + 1e-5f)
				return false;
			fixedStepTime += fixedDelta;
			inFixed = true;
			return true;
		}

		internal static void EndFixedSteps() { inFixed = false; }
	}
}
