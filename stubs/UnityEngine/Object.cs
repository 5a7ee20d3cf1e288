// Stand-in for the engine's UnityEngine.Object: names, destroyed objects that compare equal to null,
// Instantiate (a copy of a prefab's objects and components, then Awake), Destroy now or after game time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string m_strName;
		internal bool m_bDestroyed;

		public virtual string name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			GameObject src = original as GameObject;
			List<GameObject> made = new List<GameObject>();
			GameObject copy = Copy(src, null, made);
			foreach (GameObject obj in made)
				foreach (MonoBehaviour mb in obj.GetComponents<MonoBehaviour>())
					Engine.Send(mb, "Awake", null);
			return copy;
		}

		static GameObject Copy(GameObject src, Transform parent, List<GameObject> made)
		{
			GameObject obj = new GameObject(src.name);
			made.Add(obj);
			obj.transform.parent = parent;
			obj.transform.localPosition = src.transform.localPosition;
			obj.transform.localScale = src.transform.localScale;
			foreach (Component comp in src.m_Components)
				if (!(comp is Transform))
					obj.Attach(comp.CopyTo(obj));
			foreach (Transform child in src.transform.m_Children)
				Copy(child.gameObject, obj.transform, made);
			return obj;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			Engine.m_Destroys.Add(new KeyValuePair<double, Object>(Time.m_dTime + t, obj));
		}

		public static Object FindObjectOfType(System.Type type)
		{
			foreach (GameObject obj in Engine.m_Live)
			{
				Component comp = obj.GetComponent(type);
				if (comp != null)
					return comp;
			}
			return null;
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}
	}
}
