// Stand-in for Unity's engine (stubs/UnityEngine): the host that plays the engine's part. It keeps
// the scene, runs the frames and takes the device's input; its public members are not Unity's but
// the ones the example and the tests play the host with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Length of one frame in seconds of real time.</summary>
		public static float frameTime = 1f / 30f;
		/// <summary>Builds the scene of a level that is loaded, given its name.</summary>
		public static Action<string> buildLevel;
		/// <summary>The level names in build order, for LoadLevel by index.</summary>
		public static string[] levels = new string[0];
		public static NetworkReachability reachability = NetworkReachability.NotReachable;
		/// <summary>What the device was asked to do: the last URL opened and movie played, a quit.</summary>
		public static string openedURL;
		public static string moviePlayed;
		public static bool quit;
		/// <summary>Exceptions thrown by the game's messages, invokes and coroutines (logged, as the engine does).</summary>
		public static List<Exception> errors = new List<Exception>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static Touch[] nextTouches = new Touch[0];
		internal static List<KeyCode> nextKeys = new List<KeyCode>();
		internal static string nextText = string.Empty;
		internal static double now;
		internal static double levelStart;
		internal static int frame;
		internal static bool loading;
		internal static string pendingLevel;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		/// <summary>Gives the touches of the next frame.</summary>
		public static void Touch(params Touch[] touches)
		{
			nextTouches = touches;
		}

		/// <summary>Gives the keys pressed in the next frame.</summary>
		public static void Key(params KeyCode[] keys)
		{
			nextKeys.AddRange(keys);
		}

		/// <summary>Gives the text typed in the next frame ('\b' removes a character).</summary>
		public static void Type(string text)
		{
			nextText += text;
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>Builds a scene as the engine loads one: every object is made and wired first, then the
		/// active ones get Awake and OnEnable.</summary>
		public static void Load(Action build)
		{
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject g in objects.ToArray())
				RefreshObject(g);
		}

		/// <summary>Clears the scene and everything the engine and device kept, as a new process would.</summary>
		public static void Clear()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			invokes.Clear();
			errors.Clear();
			nextTouches = new Touch[0];
			nextKeys.Clear();
			nextText = string.Empty;
			Input.BeginFrame(new Touch[0], new List<KeyCode>(), string.Empty);
			TouchScreenKeyboard.open.Clear();
			now = levelStart = 0;
			frame = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			pendingLevel = null;
			openedURL = moviePlayed = null;
			quit = false;
			reachability = NetworkReachability.NotReachable;
			PlayerPrefs.DeleteAll();
			Resources.cache.Clear();
			Physics.overlaps.Clear();
			Application.loadedLevel = 0;
			Application.loadedLevelName = string.Empty;
			Application.targetFrameRate = -1;
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
			GUI.skin = null;
		}

		/// <summary>Runs frames for a span of game time.</summary>
		public static void Run(float seconds)
		{
			int count = Mathf.CeilToInt(seconds / frameTime - 0.0001f);
			for (int i = 0; i < count; i++)
				Frame();
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			now += Time.deltaTime;
			Input.BeginFrame(nextTouches, nextKeys, nextText);
			nextTouches = new Touch[0];
			nextKeys = new List<KeyCode>();
			nextText = string.Empty;
			TouchScreenKeyboard.TakeInput();

			// FixedUpdate runs exactly once per frame here; Unity runs it on its own fixed
			// timestep, zero or more times per frame.
			Broadcast("FixedUpdate");
			Physics.CheckTriggers();
			Resume(c => c.wait is WaitForFixedUpdate);
			foreach (MonoBehaviour m in Live())
			{
				if (m.started || !m.live || Doomed(m))
					continue;
				m.started = true;
				Send(m, "Start");
			}
			Broadcast("Update");
			Resume(c => c.wait == null && c.yieldFrame < frame || c.wait is WaitForSeconds && c.yieldFrame < frame && now + 1e-6 >= c.resumeTime || c.wait is Coroutine w && w.done);
			RunInvokes();
			NavMeshAgent.MoveAll();
			Broadcast("LateUpdate");
			Broadcast("OnGUI");
			Resume(c => c.wait is WaitForEndOfFrame);
			DestroyQueued();
			if (pendingLevel != null)
				LoadPending();
		}

		// A behaviour that is to go at the end of this frame, itself or with its object or one above it.
		static bool Doomed(MonoBehaviour m)
		{
			if (m.doomed)
				return true;
			for (Transform t = m.go.transform; t != null; t = t.parentTr)
				if (t.go.doomed)
					return true;
			return false;
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.activeInHierarchy)
					continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour m && m.live)
						list.Add(m);
			}
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour m in Live())
				if (m.live && m.started && !m.doomed)
					Send(m, message);
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			(Type, string, int) key = (type, name, args);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == args)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			methods[key] = found;
			return found;
		}

		internal static void Call(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				errors.Add(e);
				Console.Error.WriteLine(e);
			}
		}

		internal static void Send(MonoBehaviour m, string message, params object[] args)
		{
			MethodInfo method = FindMethod(m.GetType(), message, args.Length);
			if (method == null && args.Length > 0)
			{
				method = FindMethod(m.GetType(), message, 0);
				args = new object[0];
			}
			if (method != null)
				Call(() => method.Invoke(m, args.Length == 0 ? null : args));
		}

		internal static void Refresh(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(root.transform, tree);
			foreach (GameObject g in tree)
				RefreshObject(g);
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.children.ToArray())
				Collect(child, list);
		}

		static void RefreshObject(GameObject g)
		{
			bool active = g.activeInHierarchy;
			if (!active && g.wasActive)
			{
				foreach (Coroutine c in routines)
					if (c.owner != null && c.owner.go == g)
						c.stopped = true;
			}
			g.wasActive = active;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m)
					RefreshBehaviour(m);
		}

		internal static void RefreshBehaviour(MonoBehaviour m)
		{
			if (loading || m.destroyed)
				return;
			if (!m.awoken && m.go.activeInHierarchy && !m.dying)
			{
				m.awoken = true;
				Send(m, "Awake");
			}
			bool live = m.awoken && m.enabledFlag && m.go.activeInHierarchy && !m.dying;
			if (live == m.live)
				return;
			m.live = live;
			Send(m, live ? "OnEnable" : "OnDisable");
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = now + time, rate = rate });
		}

		static void RunInvokes()
		{
			for (int guard = 0; guard < 1000; guard++)
			{
				InvokeEntry next = null;
				foreach (InvokeEntry e in invokes)
					if (e.due <= now + 1e-6 && (next == null || e.due < next.due))
						next = e;
				if (next == null)
					return;
				if (next.rate > 0)
					next.due += next.rate;
				else if (next.rate == 0)
					next.due = now + frameTime;
				else
					invokes.Remove(next);
				MethodInfo m = FindMethod(next.owner.GetType(), next.method, 0);
				if (m == null)
				{
					invokes.Remove(next);
					errors.Add(new MissingMethodException(next.owner.GetType().Name, next.method));
					continue;
				}
				Call(() => m.Invoke(next.owner, null));
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.go.activeInHierarchy)
			{
				errors.Add(new InvalidOperationException("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"));
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more = false;
			Call(() => more = c.routine.MoveNext());
			if (!more || c.stopped || c.owner.destroyed)
			{
				Finish(c);
				return;
			}
			c.wait = c.routine.Current;
			c.yieldFrame = frame;
			if (c.wait is WaitForSeconds w)
				c.resumeTime = now + w.seconds;
			else if (c.wait is Coroutine inner && inner.done)
				c.wait = null;
			else if (!(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate || c.wait is Coroutine))
				c.wait = null;
		}

		static void Finish(Coroutine c)
		{
			if (c.done)
				return;
			c.done = true;
			routines.Remove(c);
			foreach (Coroutine waiting in routines.ToArray())
				if (waiting.wait == c && !waiting.done)
					Step(waiting);
		}

		static void Resume(Predicate<Coroutine> due)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done)
					continue;
				if (c.stopped || c.owner.destroyed)
				{
					Finish(c);
					continue;
				}
				if (due(c))
					Step(c);
			}
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue)
				{
					if (o.destroyed)
						continue;
					if (o is GameObject g)
						DestroyObject(g);
					else if (o is Component c)
						DestroyComponent(c);
					else
						o.destroyed = true;
				}
			}
		}

		static void DestroyObject(GameObject g)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(g.transform, tree);
			foreach (GameObject t in tree)
				t.dying = true;
			foreach (GameObject t in tree)
				foreach (Component c in t.components.ToArray())
					if (c is MonoBehaviour m)
						RefreshBehaviour(m);
			if (g.transform.parentTr != null)
				g.transform.parentTr.children.Remove(g.transform);
			foreach (GameObject t in tree)
			{
				t.destroyed = true;
				objects.Remove(t);
				foreach (Component c in t.components)
					Forget(c);
			}
		}

		static void DestroyComponent(Component c)
		{
			c.dying = true;
			if (c is MonoBehaviour m)
				RefreshBehaviour(m);
			c.go.components.Remove(c);
			Forget(c);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			invokes.RemoveAll(i => i.owner == c);
			foreach (Coroutine r in routines)
				if (r.owner == c)
					r.stopped = true;
		}

		static void LoadPending()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parentTr == null && !g.destroyed)
					DestroyObject(g);
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			levelStart = now;
			Application.loadedLevelName = level;
			Application.loadedLevel = Array.IndexOf(levels, level);
			if (buildLevel != null)
				Load(() => buildLevel(level));
			foreach (MonoBehaviour m in Live())
				Send(m, "OnLevelWasLoaded", Application.loadedLevel);
		}

		internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c)
					CopyFields(c, (Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			copy.transform.localScale = original.transform.localScale;
			if (!loading)
				Refresh(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			bool wasLoading = loading;
			loading = true;
			GameObject copy = new GameObject(original.name);
			loading = wasLoading;
			copy.tag = original.tag;
			copy.isStatic = original.isStatic;
			copy.active = original.active;
			copy.wasActive = false;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.go = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in original.transform.children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.parentTr = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			Type stop = engine ? typeof(Component) : typeof(MonoBehaviour);
			for (Type t = from.GetType(); t != null && t != stop; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
						continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					if (!engine && !Serializable(f.FieldType))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (from is Behaviour b)
				((Behaviour)to).enabledFlag = b.enabledFlag;
			if (to is Renderer r)
				r.owned = new bool[r.mats.Length];
			if (to is MeshFilter mf)
				mf.owned = false;
		}

		static bool Serializable(Type type)
		{
			if (type.IsArray)
				return Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			return value;
		}
	}
}
