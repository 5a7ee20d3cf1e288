// Stand-in for the engine's small value types and services: Vector3, Mathf, Random, Time, Screen,
// Input, KeyCode, PlayerPrefs (kept in a file) and Debug.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", x, y, z);
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
		public static float Pow(float f, float p) { return (float)System.Math.Pow(f, p); }
	}

	public static class Random
	{
		static System.Random s_Random = new System.Random();

		// The int form leaves max out.
		public static int Range(int min, int max)
		{
			return max <= min ? min : s_Random.Next(min, max);
		}

		// The float form takes both ends.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(s_Random.Next(int.MaxValue) / (double)(int.MaxValue - 1));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.x * v.x + v.y * v.y + v.z * v.z <= 1)
						return v;
				}
			}
		}
	}

	public static class Time
	{
		internal static double m_dTime;

		public static float timeScale = 1;
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float time { get { return (float)m_dTime; } }
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
	}

	public enum KeyCode
	{
		Escape, A, B, C,
	}

	public static class Input
	{
		// Keys let go since the last frame, and the keys that read as let go in this frame.
		internal static HashSet<KeyCode> m_Released = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> m_Up = new HashSet<KeyCode>();

		public static bool GetKeyUp(KeyCode key)
		{
			return m_Up.Contains(key);
		}
	}

	public static class PlayerPrefs
	{
		// The file that keeps the values; the PLAYERPREFS_FILE setting names another one.
		public static string m_strPath = System.Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ??
			Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "RuneGame", "PlayerPrefs.txt");

		static Dictionary<string, int> Read()
		{
			Dictionary<string, int> values = new Dictionary<string, int>();
			if (File.Exists(m_strPath))
				foreach (string line in File.ReadAllLines(m_strPath))
				{
					string[] pair = line.Split('=');
					values[pair[0]] = int.Parse(pair[1]);
				}
			return values;
		}

		public static int GetInt(string key)
		{
			int value;
			return Read().TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> values = Read();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_strPath)));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(m_strPath, lines);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}
}
