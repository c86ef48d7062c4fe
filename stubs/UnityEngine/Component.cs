// Stand-in for UnityEngine.Component (Unity 3): a part attached to a GameObject, with Unity 3's shortcuts.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		internal void Attach(GameObject go)
		{
			owner = go;
		}

		// hook for engine components that must not share state with the original after Instantiate
		internal virtual void AfterClone()
		{
		}

		public override string name
		{
			get { return (object)owner == null ? base.name : owner.name; }
			set { if ((object)owner == null) base.name = value; else owner.name = value; }
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Animation animation { get { return owner.animation; } }
		public Light light { get { return owner.light; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
		public Collider collider { get { return owner.collider; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
	}
}
