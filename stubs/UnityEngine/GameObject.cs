// Stand-in for the engine's UnityEngine.GameObject: a named object in the scene with its components,
// looked up by name and spoken to by SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool bLive)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			if (bLive)
				Engine.m_Live.Add(this);
		}

		internal void Attach(Component comp)
		{
			comp.m_GameObject = this;
			m_Components.Add(comp);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject obj in Engine.m_Live)
				if (obj.name == name)
					return obj;
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T comp = new T();
			Attach(comp);
			if (comp is MonoBehaviour && Engine.m_Live.Contains(this))
				Engine.Send((MonoBehaviour)(Component)comp, "Awake", null);
			return comp;
		}

		public Component GetComponent(System.Type type)
		{
			foreach (Component comp in m_Components)
				if (type.IsInstanceOfType(comp))
					return comp;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return m_Components.FindAll(comp => comp is T).ConvertAll(comp => (T)comp).ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] comps = GetComponentsInChildren<T>();
			return comps.Length > 0 ? comps[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>(GetComponents<T>());
			foreach (Transform child in transform.m_Children)
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
				Engine.Send(mb, methodName, value);
		}
	}
}
