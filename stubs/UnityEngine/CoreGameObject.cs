// Stand-in for UnityEngine.GameObject (Unity engine, not on this machine): components, active flags with the
// Awake/OnEnable/OnDisable life cycle, messages sent by reflection, tags and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene, dontDestroy, activeInScene;
		public bool activeSelf { get; internal set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, where setting a tag that is not
		/// defined in the project throws.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is stored as the layer here, while Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			tag = "Untagged";
			activeSelf = true;
			transform = new Transform();
			Attach(transform);
			if (!scene) return;
			inScene = true;
			Engine.roots.Add(this);
			RefreshActive();
		}
		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		#region Active
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			// A destroyed object ignores SetActive here, whereas Unity throws a
			// MissingReferenceException when a destroyed GameObject is used.
			if (destroyed) return;
			activeSelf = value;
			RefreshActive();
		}

		/// Brings the life cycle of this object and its children in line with their active state.
		internal void RefreshActive()
		{
			bool now = inScene && !destroyed && activeInHierarchy;
			if (now != activeInScene)
			{
				activeInScene = now;
				foreach (Component c in components.ToArray())
				{
					if (!(c is Behaviour) || c.destroyed) continue;
					var b = (Behaviour)c;
					if (now) b.Activate();
					else b.Deactivate(true);
				}
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.RefreshActive();
		}
		#endregion

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Engine.InitSerializedFields(c);
			Attach(c);
			if (activeInScene && c is Behaviour) ((Behaviour)c).Activate();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}
		void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			for (Transform t = transform; t != null; t = t.parent) found |= t.gameObject.Deliver(methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = Broadcast(methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool found = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray()) found |= child.gameObject.Broadcast(methodName, value);
			return found;
		}

		/// Calls the method of that name with 0 or 1 argument on each script of this object, private and inherited ones too.
		internal bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy) return false;
			bool found = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				found = true;
				try
				{
					object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
					if (result is System.Collections.IEnumerator) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
				}
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			return found;
		}
		#endregion

		#region Find
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string rootName = name.TrimStart('/').Split('/')[0];
				foreach (GameObject root in Engine.roots.ToArray())
					if (root.name == rootName && root.activeInHierarchy)
					{
						Transform t = root.transform.Find(name.TrimStart('/').Substring(rootName.Length).TrimStart('/'));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.AllObjects(false).FirstOrDefault(g => g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.AllObjects(false).Where(g => g.tag == tag).ToArray(); }
		#endregion

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInScene) { activeSelf = false; RefreshActive(); }	// OnDisable through the whole hierarchy before any part goes
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInScene;
			activeInScene = false;
			foreach (Component c in components.ToArray())
			{
				if (c is Behaviour && wasActive) ((Behaviour)c).Deactivate(true);
				c.DestroyComponent();
			}
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Engine.roots.Remove(this);
			destroyed = true;
		}
	}
}
