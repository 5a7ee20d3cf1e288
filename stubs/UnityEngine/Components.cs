// Stand-in for the engine's Camera, AudioSource, AudioClip, Animator, Collider and BoxCollider:
// they make no picture and no sound, and keep what they were asked.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 1;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public float volume = 1;
		public bool loop;
		public AudioClip clip;
		// The clip it was last asked to play.
		public AudioClip m_LastClip;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			m_LastClip = clip;
			isPlaying = true;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			m_LastClip = oneShot;
		}
	}

	public class Animator : Behaviour
	{
		// The trigger it was last asked to set.
		public string m_strTrigger;

		public void SetTrigger(string name)
		{
			m_strTrigger = name;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Overlaps(BoxCollider other)
		{
			Vector3 a = transform.position + center;
			Vector3 b = other.transform.position + other.center;
			return System.Math.Abs(a.x - b.x) * 2 < size.x + other.size.x &&
				System.Math.Abs(a.y - b.y) * 2 < size.y + other.size.y;
		}
	}
}
