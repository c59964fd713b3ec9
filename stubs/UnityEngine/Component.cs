// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: what a script attached to a
// GameObject reaches (its object, transform, siblings), the enabled flag, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }

		internal override string NameGet() { return owner != null ? owner.name : ""; }
		internal override void NameSet(string value) { if (owner != null) owner.name = value; }

		// Unity 4's obsolete shortcuts: the GameObject's active flag and the sibling components.
		public bool active
		{
			get { return owner.active; }
			set { owner.active = value; }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		// Lifecycle state kept by the engine: Awake ran, OnEnable ran (and no OnDisable since), Start ran.
		internal bool awoken;
		internal bool enabledState;
		internal bool started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Engine.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value) as IEnumerator;
			if (routine == null)
				return null;
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, (object)null); }

		public void Invoke(string methodName, float time) { Coroutines.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
	}
}
