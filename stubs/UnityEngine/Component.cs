// Stand-in for the engine's Component, Behaviour, MonoBehaviour (with coroutines) and Transform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name
		{
			get { return m_GameObject == null ? null : m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(System.Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		internal virtual Component CopyTo(GameObject obj)
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Coroutine
	{
		internal string m_strName;
		internal IEnumerator m_Routine;
		internal double m_dResumeAt;
		internal bool m_bEndOfFrame;
		internal bool m_bStopped;
		internal int m_nStepFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal override Component CopyTo(GameObject obj)
		{
			MonoBehaviour copy = (MonoBehaviour)base.CopyTo(obj);
			copy.m_bStarted = false;
			copy.m_Coroutines = new List<Coroutine>();
			return copy;
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), methodName);
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			return Run(methodName, (IEnumerator)method.Invoke(this, args));
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Run(null, routine);
		}

		Coroutine Run(string name, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_strName = name, m_Routine = routine };
			m_Coroutines.Add(co);
			Step(co);
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.FindAll(co => co.m_strName == methodName))
			{
				co.m_bStopped = true;
				m_Coroutines.Remove(co);
			}
		}

		// Runs one step of a coroutine and reads what it waits for.
		internal void Step(Coroutine co)
		{
			co.m_nStepFrame = Engine.m_nFrame;
			co.m_bEndOfFrame = false;
			bool bMore = Engine.Call(() => co.m_Routine.MoveNext());
			if (!bMore || co.m_bStopped)
			{
				m_Coroutines.Remove(co);
				return;
			}
			object wait = co.m_Routine.Current;
			co.m_dResumeAt = wait is WaitForSeconds ? Time.m_dTime + ((WaitForSeconds)wait).m_fSeconds : 0;
			co.m_bEndOfFrame = wait is WaitForEndOfFrame;
		}
	}

	public class WaitForSeconds
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public class Transform : Component
	{
		Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (!ReferenceEquals(m_Parent, null))
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (!ReferenceEquals(value, null))
					value.m_Children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = ReferenceEquals(m_Parent, null) ? value : value - m_Parent.position; }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}
	}
}
