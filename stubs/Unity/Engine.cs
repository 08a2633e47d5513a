// Stand-in for the Unity engine's player loop: the scene, script messages, coroutines, Invoke,
// Destroy, Instantiate and scene loading. Not part of Unity's API: the host (the example program,
// the tests) drives it through Engine's public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private sealed class Routine
		{
			public MonoBehaviour owner;
			public string methodName;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float resumeTime;
			public int lastFrame;
		}

		private sealed class Pending { public MonoBehaviour owner; public string method; public float time; }
		private sealed class Doomed { public Object target; public float time; }

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<Pending> invokes = new List<Pending>();
		private static readonly List<Doomed> doomed = new List<Doomed>();
		private static bool building;
		private static int pendingLevel = -1;
		internal static int frameCount;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseDown, mouseUp;
		private static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		private static GameObject nextMouseTarget;
		private static bool nextMouseDown, nextMouseUp;
		private static Vector3 nextMousePosition;

		/// <summary>Builds scene n from the game's classes; called by Application.LoadLevel.</summary>
		public static Action<int> SceneBuilder;
		public static bool QuitRequested;

		public static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => o.InScene).ToList(); }

		internal static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			return objects.ToList().SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>().Where(b => b.live && !b.destroyed);
		}

		internal static IEnumerable<Component> LiveComponents()
		{
			return SceneObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.Where(c => !c.destroyed)).ToList();
		}

		public static IEnumerable<Component> Components(GameObject go) { return go.components.Where(c => !c.destroyed).ToList(); }

		internal static IEnumerable<GameObject> SelfAndDescendants(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject d in SelfAndDescendants(child.gameObject)) yield return d;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		/// <summary>A new object outside the scene: it gets no messages; its clones are live.</summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		#region Messages

		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		private static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			return methods[key] = found;
		}

		internal static bool Has(Component c, string name, int argCount = 0) { return FindMethod(c.GetType(), name, argCount) != null; }

		/// <summary>
		/// Calls a method by name, as Unity sends its messages; an exception is printed and kept,
		/// and the frame goes on.
		/// </summary>
		public static object Call(Component target, string name, params object[] args)
		{
			MethodInfo method = FindMethod(target.GetType(), name, args.Length);
			if (method == null) return null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		private static void Report(Exception e)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>Calls the method on every script of the object, as GameObject.SendMessage.</summary>
		public static void Send(GameObject go, string name, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				if (b.live) Call(b, name, args);
		}

		private static void SendToAll(string name, params object[] args)
		{
			foreach (MonoBehaviour b in LiveBehaviours().ToList())
				if (b.live && Has(b, name, args.Length)) Call(b, name, args);
		}

		/// <summary>
		/// Awake (once) and OnEnable when a script's object becomes active in a live scene;
		/// OnDisable when it stops being so. Coroutines stop with their object.
		/// </summary>
		internal static void Refresh(GameObject go)
		{
			if (building) return;
			foreach (GameObject o in SelfAndDescendants(go).ToList())
			{
				foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
				{
					bool shouldLive = !b.destroyed && o.InScene && o.activeInHierarchy;
					if (shouldLive && !b.awoken)
					{
						b.awoken = true;
						Call(b, "Awake");
						shouldLive = !b.destroyed && o.InScene && o.activeInHierarchy;
					}
					shouldLive = shouldLive && b.enabled;
					if (shouldLive && !b.live)
					{
						b.live = true;
						Call(b, "OnEnable");
					}
					else if (!shouldLive && b.live)
					{
						b.live = false;
						Call(b, "OnDisable");
					}
					if (!o.activeInHierarchy || b.destroyed) routines.RemoveAll(r => r.owner == b);
				}
			}
		}

		#endregion

		#region Serialized fields and Instantiate

		private static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}

		private static bool IsEngineType(Type type) { return type.Assembly == typeof(Engine).Assembly; }

		/// <summary>
		/// A script's serialized strings start as "", its lists and arrays empty, as the Inspector
		/// leaves them.
		/// </summary>
		internal static void SetSerializedDefaults(Component c)
		{
			if (IsEngineType(c.GetType())) return;
			foreach (FieldInfo f in Fields(c.GetType()).Where(IsSerialized))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		internal static Object Instantiate(Object original)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			Refresh(clone);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.tag = source.tag;
			clone.active = source.activeSelf;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			clone.transform.rotation = source.transform.rotation;
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				{
				Transform copy = CloneTree(child.gameObject, map).transform;
				copy.parentTransform = clone.transform;
				clone.transform.children.Add(copy);
			}
			return clone;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool all = IsEngineType(from.GetType());
			if (to is Behaviour b) b.isEnabled = ((Behaviour)from).enabled;
			foreach (FieldInfo f in Fields(from.GetType()))
				if (all || IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is EventDelegate d) return new EventDelegate((MonoBehaviour)CopyValue(d.target, map), d.methodName);
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			// Any other reference value is shared by the original and the clone, such as an
			// instance of a plain serializable class. Unity's Instantiate gives the clone its own
			// copy of such an object.
			return value;
		}

		#endregion

		#region Destroy and scenes

		internal static void Destroy(Object obj, float delay)
		{
			if (obj is null || obj.destroyed) return;
			doomed.Add(new Doomed { target = obj, time = Time.time + delay });
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> all = SelfAndDescendants(go).ToList();
				foreach (GameObject o in all) foreach (Component c in o.components) if (c is MonoBehaviour b && b.live) { b.live = false; Call(b, "OnDisable"); }
				foreach (GameObject o in all) foreach (Component c in o.components) if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (GameObject o in all)
				{
					o.destroyed = true;
					foreach (Component c in o.components) c.destroyed = true;
					objects.Remove(o);
				}
				routines.RemoveAll(r => r.owner.destroyed);
				invokes.RemoveAll(i => i.owner.destroyed);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b && b.live) { b.live = false; Call(b, "OnDisable"); }
				if (c is MonoBehaviour a && a.awoken) Call(a, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				routines.RemoveAll(r => r.owner == c);
				invokes.RemoveAll(i => i.owner == c);
			}
			else obj.destroyed = true;
		}

		internal static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.Root.keepOnLoad = true;
		}

		internal static void RequestLevel(int level) { pendingLevel = level; }

		/// <summary>
		/// Unloads the scene (objects kept by DontDestroyOnLoad stay), builds scene n, then wakes
		/// its objects and sends OnLevelWasLoaded.
		/// </summary>
		public static void LoadLevel(int level)
		{
			pendingLevel = -1;
			foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(go);
			doomed.RemoveAll(d => d.target.destroyed);
			Application.loadedLevel = level;
			Console.WriteLine("[scene " + level + " loaded]");
			building = true;
			List<GameObject> before = objects.ToList();
			try { SceneBuilder?.Invoke(level); }
			finally { building = false; }
			foreach (GameObject go in objects.Except(before).Where(o => o.transform.parent == null).ToList()) Refresh(go);
			SendToAll("OnLevelWasLoaded", level);
		}

		/// <summary>Destroys everything at once, kept objects too (between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
			objects.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
			keysDown.Clear(); nextKeys.Clear(); nextMouseTarget = null; nextMouseDown = nextMouseUp = mouseDown = mouseUp = false;
			pendingLevel = -1; QuitRequested = false; Time.time = 0; Application.loadedLevel = 0;
		}

		#endregion

		#region Coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner, methodName = methodName };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
			return new Coroutine();
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Routine r in routines.Where(r => r.owner == owner && (methodName == null || r.methodName == methodName)).ToList())
				routines.Remove(r);
		}

		private static void Step(Routine r)
		{
			r.lastFrame = frameCount;
			r.wait = null;
			while (r.stack.Count > 0 && routines.Contains(r))
			{
				bool more;
				try { more = r.stack.Peek().MoveNext(); }
				catch (Exception e) { Report(e); r.stack.Clear(); break; }
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				object current = r.stack.Peek().Current;
				if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = current;
				if (current is WaitForSeconds w) r.resumeTime = Time.time + w.seconds;
				return;
			}
			routines.Remove(r);
		}

		private static bool Ready(Routine r, bool endOfFrame)
		{
			if (r.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || r.lastFrame == frameCount) return false;
			if (r.wait is WaitForSeconds) return Time.time >= r.resumeTime;
			// Any other yielded value resumes on the next frame here, including the Coroutine
			// object that StartCoroutine returns. Unity instead waits until that coroutine has
			// finished.
			return true;
		}

		private static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in routines.ToList())
				if (routines.Contains(r) && Ready(r, endOfFrame)) Step(r);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new Pending { owner = owner, method = method, time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(p => p.owner == owner && p.method == method);
		}

		#endregion

		#region Frames and input

		/// <summary>The host's key press: down during the next frame.</summary>
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }

		/// <summary>
		/// The host's mouse: the button goes down or up during the next frame, over that object
		/// (which gets OnMouseOver that frame).
		/// </summary>
		public static void Mouse(bool down, Vector3 position, GameObject over)
		{
			nextMouseDown = down; nextMouseUp = !down; nextMousePosition = position; nextMouseTarget = over;
		}

		/// <summary>
		/// One frame: input, Start, FixedUpdate, Update, Invoke, coroutines, OnGUI, end-of-frame
		/// coroutines, Destroy, then a requested scene load.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			keysDown.Clear(); keysDown.UnionWith(nextKeys); nextKeys.Clear();
			mouseDown = nextMouseDown; mouseUp = nextMouseUp; nextMouseDown = nextMouseUp = false;
			Input.mousePosition = nextMousePosition;
			GameObject target = nextMouseTarget;
			nextMouseTarget = null;
			if (target != null && target.activeInHierarchy)
			{
				Send(target, "OnMouseOver");
				// OnMouseExit is sent here when the button goes up over the target. Unity sends
				// OnMouseExit when the pointer leaves the collider, and it also sends
				// OnMouseEnter, OnMouseDown and OnMouseUp, which this stub never sends.
				if (mouseUp) Send(target, "OnMouseExit");
			}

			foreach (MonoBehaviour b in LiveBehaviours().Where(b => !b.started).ToList())
				if (b.live && !b.started) { b.started = true; Call(b, "Start"); }
			List<MonoBehaviour> running = LiveBehaviours().Where(b => b.started).ToList();
			// FixedUpdate runs exactly once per frame here, before Update. Unity's fixed-timestep
			// loop can run it zero or several times in a frame. No LateUpdate is sent after
			// Update, unlike Unity.
			foreach (MonoBehaviour b in running) if (b.live && Has(b, "FixedUpdate")) Call(b, "FixedUpdate");
			foreach (MonoBehaviour b in running) if (b.live && Has(b, "Update")) Call(b, "Update");

			foreach (Pending p in invokes.Where(i => Time.time >= i.time).OrderBy(i => i.time).ToList())
			{
				invokes.Remove(p);
				if (!p.owner.destroyed) Call(p.owner, p.method);
			}
			RunRoutines(false);
			foreach (MonoBehaviour b in LiveBehaviours().ToList()) if (b.live && Has(b, "OnGUI")) Call(b, "OnGUI");
			RunRoutines(true);

			foreach (Doomed d in doomed.Where(d => Time.time >= d.time).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.target);
			}
			if (pendingLevel >= 0) LoadLevel(pendingLevel);
		}

		public static void OnApplicationQuit() { SendToAll("OnApplicationQuit"); }

		#endregion
	}
}
