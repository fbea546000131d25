// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine, not on this machine): the
// script life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (destroyed || owner == null) return;
			// Destroying the Transform destroys its whole GameObject here, whereas Unity refuses
			// to destroy a Transform and logs an error.
			if (this is Transform) { owner.DestroyNow(); return; }
			if (this is Behaviour && owner.activeInScene) ((Behaviour)this).Deactivate(true);
			DestroyComponent();
			owner.components.Remove(this);
		}
		internal virtual void DestroyComponent() { destroyed = true; }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		[NonSerialized] internal bool awoken, started, enabledCalled;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (!awoken || !gameObject.activeInScene) return;
				if (value) CallEnable(); else CallDisable();
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInScene; } }

		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				Engine.Call(this, "Awake");
				if (destroyed || !gameObject.activeInScene) return;
			}
			if (isEnabled) CallEnable();
		}
		internal void Deactivate(bool objectInactive)
		{
			if (objectInactive && this is MonoBehaviour) ((MonoBehaviour)this).StopAllCoroutines();
			if (isEnabled && awoken) CallDisable();
		}
		void CallEnable() { if (!enabledCalled) { enabledCalled = true; Engine.Call(this, "OnEnable"); } }
		void CallDisable() { if (enabledCalled) { enabledCalled = false; Engine.Call(this, "OnDisable"); } }
		internal override void DestroyComponent()
		{
			if (awoken) Engine.Call(this, "OnDestroy");
			destroyed = true;
			if (this is MonoBehaviour) ((MonoBehaviour)this).StopAllCoroutines();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Engine.Routine> routines = new List<Engine.Routine>();
		[NonSerialized] internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.Start(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}
		public void StopAllCoroutines() { foreach (var r in routines.ToArray()) r.Stop(); }
		#endregion

		#region Invoke
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new Engine.Invocation { methodName = methodName, time = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.methodName == methodName); }
		#endregion
	}
}
