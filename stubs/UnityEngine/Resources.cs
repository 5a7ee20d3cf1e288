// Stand-in for the engine's Resources: prefabs written as plain layout files (Resources/<path>.txt,
// format in README.md), placeholder sounds (Resources/<path>.wav), and the reader of those layouts.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static Dictionary<string, System.Type> s_Types;

		public static Object Load(string path)
		{
			Object asset;
			if (s_Loaded.TryGetValue(path, out asset))
				return asset;
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".txt"))
				asset = ReadLayout(file + ".txt", false)[0];
			else if (File.Exists(file + ".wav"))
				asset = new AudioClip { name = Path.GetFileName(path) };
			s_Loaded[path] = asset;
			return asset;
		}

		// Every component of the type on an object, in the scene or in a loaded prefab.
		public static Object[] FindObjectsOfTypeAll(System.Type type)
		{
			List<GameObject> objects = new List<GameObject>(Engine.m_Live);
			foreach (Object asset in s_Loaded.Values)
				if (asset is GameObject)
					foreach (Transform trans in ((GameObject)asset).GetComponentsInChildren<Transform>())
						objects.Add(trans.gameObject);
			List<Component> found = new List<Component>();
			foreach (GameObject obj in objects)
				found.AddRange(System.Array.FindAll(obj.GetComponents<Component>(), comp => type.IsInstanceOfType(comp)));
			Object[] result = (Object[])System.Array.CreateInstance(type, found.Count);
			found.ToArray().CopyTo(result, 0);
			return result;
		}

		// One object a line, a tab of indent a level of the tree, then its components after " | ",
		// each with its fields as field=value.
		internal static List<GameObject> ReadLayout(string file, bool bLive)
		{
			List<GameObject> roots = new List<GameObject>();
			List<GameObject> path = new List<GameObject>();
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				int depth = line.Length - line.TrimStart('\t').Length;
				string[] parts = line.Trim().Split(" | ");
				GameObject obj = new GameObject(parts[0], bLive);
				path.RemoveRange(depth, path.Count - depth);
				if (depth == 0)
					roots.Add(obj);
				else
					obj.transform.parent = path[depth - 1].transform;
				path.Add(obj);
				for (int i = 1; i < parts.Length; i++)
				{
					string[] words = parts[i].Split(' ');
					System.Type type = FindType(words[0]);
					Component comp = type == typeof(Transform) ? obj.transform : (Component)System.Activator.CreateInstance(type);
					if (!(comp is Transform))
						obj.Attach(comp);
					for (int w = 1; w < words.Length; w++)
						SetValue(comp, words[w].Split('=')[0], words[w].Substring(words[w].IndexOf('=') + 1));
				}
			}
			return roots;
		}

		static System.Type FindType(string name)
		{
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, System.Type>();
				foreach (System.Type type in typeof(Component).Assembly.GetTypes())
					if (typeof(Component).IsAssignableFrom(type))
						s_Types[type.Name] = type;
			}
			return s_Types[name];
		}

		static void SetValue(Component comp, string key, string value)
		{
			System.Reflection.FieldInfo field = comp.GetType().GetField(key);
			if (field != null)
				field.SetValue(comp, Parse(value, field.FieldType));
			else
			{
				System.Reflection.PropertyInfo prop = comp.GetType().GetProperty(key);
				prop.SetValue(comp, Parse(value, prop.PropertyType));
			}
		}

		static object Parse(string value, System.Type type)
		{
			if (type.IsArray)
			{
				string[] items = value.Split(',');
				System.Array array = System.Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(Parse(items[i], type.GetElementType()), i);
				return array;
			}
			if (type == typeof(Vector3))
			{
				float[] v = System.Array.ConvertAll(value.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
				return new Vector3(v[0], v[1], v[2]);
			}
			if (type == typeof(GameObject))
				return Load(value);
			if (type.IsEnum)
				return System.Enum.Parse(type, value);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
