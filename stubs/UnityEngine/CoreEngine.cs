// Stand-in for the Unity player loop (Unity engine, not on this machine): the scene's root objects, one frame
// (Start, FixedUpdate, Update, coroutines and Invoke, LateUpdate, end of frame, destroys), Time, Input, the yield
// instructions and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static float fixedAccumulator;
		static bool inFrame;

		#region Scene
		/// The scene's objects, parents before children.
		public static IEnumerable<GameObject> AllObjects(bool includeInactive)
		{
			var list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) Collect(root, includeInactive, list);
			return list;
		}
		static void Collect(GameObject go, bool includeInactive, List<GameObject> list)
		{
			if (go.destroyed || (!includeInactive && !go.activeSelf)) return;
			list.Add(go);
			foreach (Transform c in go.transform.children.ToArray()) Collect(c.gameObject, includeInactive, list);
		}
		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject go in AllObjects(includeInactive))
			{
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled)) yield return c;
			}
		}
		public static GameObject[] Roots { get { return roots.Where(r => !r.destroyed).ToArray(); } }

		/// Destroys every object not kept with DontDestroyOnLoad (a new scene), or all of them.
		public static void ClearScene(bool all)
		{
			foreach (GameObject root in roots.ToArray())
				if (all || !root.dontDestroy) root.DestroyNow();
			if (!all) return;
			pendingDestroys.Clear();
			delayedDestroys.Clear();
			fixedAccumulator = 0f;
			Time.Reset();
			Input.Reset();
		}

		/// A type by name, in the loaded assemblies or the ones beside the program (the game's scripts).
		public static Type FindType(string name)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
					if (t != null) return t;
				}
				if (pass == 0)
					foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
						try { AssemblyName n = AssemblyName.GetAssemblyName(dll); if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == n.Name)) Assembly.Load(n); }
						catch (Exception) { }
			}
			return null;
		}

		/// Unity fills a script's unset serialized strings with "" and its arrays and lists with empty ones.
		internal static void InitSerializedFields(Component c)
		{
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Object.IsSerialized(f) || f.IsInitOnly || f.GetValue(c) != null) continue;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}
		#endregion

		#region Reflection
		/// A method of that name with 0 or 1 parameter, private or inherited.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + "." + name + "/" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethod) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && found == null) found = m;
					else if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) { found = m; break; }	// as Unity, no value calls no method that needs one
				}
			methods[key] = found;
			return found;
		}

		/// Calls a life-cycle message (Awake, Start, OnEnable...) if the script has it; an IEnumerator Start runs as a coroutine.
		internal static void Call(Behaviour b, string name)
		{
			if (!(b is MonoBehaviour)) { Native(b, name); return; }
			MethodInfo m = FindMethod(b.GetType(), name, null);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				object r = m.Invoke(b, null);
				if (r is IEnumerator) ((MonoBehaviour)b).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
		static void Native(Behaviour b, string name)
		{
			MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) m.Invoke(b, null);
		}
		#endregion

		#region Coroutines
		public class Routine
		{
			internal MonoBehaviour owner;
			internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal object waitFor;
			internal bool done, endOfFrame;
			internal void Stop() { done = true; owner.routines.Remove(this); }
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInScene)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return new Coroutine(new Routine { done = true, owner = owner });
			}
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			owner.routines.Add(r);
			var handle = new Coroutine(r);
			Step(r);
			return handle;
		}

		static bool Ready(Routine r)
		{
			object w = r.waitFor;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= ((WaitForSeconds)w).until;
			if (w is Coroutine) return ((Coroutine)w).routine.done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		/// Runs a coroutine on to its next yield.
		static void Step(Routine r)
		{
			r.waitFor = null;
			r.endOfFrame = false;
			while (!r.done && r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); r.stack.Push(top); }
				if (r.done) return;
				if (!more) { r.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) ((WaitForSeconds)y).until = Time.time + ((WaitForSeconds)y).seconds;
				r.endOfFrame = y is WaitForEndOfFrame;
				r.waitFor = y is WaitForEndOfFrame ? null : y;
				return;
			}
			if (!r.done) r.Stop();
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (MonoBehaviour b in Behaviours().OfType<MonoBehaviour>())
				foreach (Routine r in b.routines.ToArray())
					if (!r.done && r.endOfFrame == endOfFrame && Ready(r) && !b.destroyed) Step(r);
		}
		#endregion

		#region Invoke
		public class Invocation
		{
			internal string methodName;
			internal float time, repeat;
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour b in Behaviours().OfType<MonoBehaviour>())
				foreach (Invocation i in b.invokes.ToArray())
				{
					if (Time.time < i.time || b.destroyed || !b.invokes.Contains(i)) continue;
					if (i.repeat < 0f) b.invokes.Remove(i);
					else i.time += Math.Max(i.repeat, 0.0001f);
					MethodInfo m = FindMethod(b.GetType(), i.methodName, null);
					if (m == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + i.methodName + " couldn't be called."); continue; }
					try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[1]); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
		}
		#endregion

		#region Frame
		static IEnumerable<Behaviour> Behaviours()
		{
			return AllObjects(false).Where(g => g.activeInScene).SelectMany(g => g.components.ToArray()).OfType<Behaviour>().Where(b => !b.destroyed);
		}

		static void Message(string name)
		{
			foreach (Behaviour b in Behaviours().ToArray())
				if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInScene) Call(b, name);
		}

		/// Runs one frame of dt seconds of real time (scaled by Time.timeScale for the game).
		public static void Frame(float dt)
		{
			if (inFrame) return;
			inFrame = true;
			try
			{
				Time.Advance(dt);
				foreach (Behaviour b in Behaviours().ToArray())
					if (b.enabled && !b.started && !b.destroyed && b.gameObject.activeInScene) { b.started = true; Call(b, "Start"); }
				fixedAccumulator += Time.deltaTime;
				float delta = Time.deltaTime;
				while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
				{
					fixedAccumulator -= Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Message("FixedUpdate");
				}
				Time.deltaTime = delta;
				Message("Update");
				RunInvokes();
				RunRoutines(false);
				Message("LateUpdate");
				RunRoutines(true);
				EndOfFrame();
				Input.EndFrame();
			}
			finally { inFrame = false; }
		}

		/// Destroys what Destroy asked for during the frame.
		public static void EndOfFrame()
		{
			foreach (var d in delayedDestroys.ToArray())
				if (Time.time >= d.Key) { delayedDestroys.Remove(d); pendingDestroys.Add(d.Value); }
			while (pendingDestroys.Count > 0)
			{
				Object o = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				if (o != null) o.DestroyNow();
			}
		}

		#endregion
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float realtimeSinceStartup { get; private set; }
		static Time() { Reset(); }
		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
		internal static void Advance(float dt)
		{
			// realtimeSinceStartup only grows by the dt handed to Frame, unlike Unity, where it
			// reads the real clock and keeps counting between frames.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		/// <summary>
		/// mousePosition can be set here by the host, while in Unity it is read-only and comes from
		/// the device.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// The host presses a key for the next frame.
		public static void PressKey(KeyCode key) { down.Add(key); }
		internal static void EndFrame() { down.Clear(); }
		internal static void Reset() { down.Clear(); mousePosition = Vector3.zero; }
	}

	public enum KeyCode { None, Escape, Return, Space, Backspace, Tab, Menu, Home, UpArrow, DownArrow, LeftArrow, RightArrow }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Engine.Routine routine;
		internal Coroutine(Engine.Routine routine) { this.routine = routine; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This stub always reports isDone true and progress 1, while Unity's AsyncOperation
		/// reports false and partial progress until its load finishes, so a coroutine waiting on
		/// one here resumes on its next step.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
