/*
 * Plays named clips from Resources/Sounds through one statically shared audio source. Instance
 * finds the SoundEffect object or instantiates its prefab, and each access reruns Init, which
 * points the static source at that object's AudioSource, so playback should follow an Instance
 * access.
 */
using UnityEngine;
 
 public class SoundEffect : MonoBehaviour 
 {
 	
    /// <summary>
    /// Clip name lists; PlaySound prefixes the chosen entry with Sounds/ before loading it.
    /// </summary>
    public static string[] Ball = new string[]{
        "Ball_01",    
		"Ball_02",   
		"Ball_03",
    };
    public static string[] Gem = new string[]{
		"Gem",
    };
    public static string[] FailBall = new string[]{
		"FailBall",
    };
	
	private static SoundEffect _instance;
	
	public static SoundEffect Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject obj = GameObject.Find("SoundEffect");
				if(obj == null)
				{
					obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Mgr/SoundEffect"));
				}
				
				_instance = obj.GetComponent<SoundEffect>();
			}
			
			// Runs on every access, not only the first.
			_instance.Init();
			
			return _instance;
		}
	}
	
	public static AudioSource audioSource = new AudioSource();

	void Init()
	{
		audioSource = this.gameObject.GetComponent<AudioSource>();
	}
  
    public void PlaySound(string[] soundNames, int index, bool IsLoop)
    {
        string soundName = "Sounds/" + soundNames[index];

		// One-shot clips layer on top of whatever is playing and leave its loop as it is. Looped
		// clips replace the source clip.
		if(!IsLoop)
        	audioSource.PlayOneShot(Resources.Load(soundName) as AudioClip);
		else
		{
			audioSource.clip = Resources.Load(soundName) as AudioClip;
			audioSource.Play();
			audioSource.loop = IsLoop;
		}
		// Volume is reset to full after each play.
		audioSource.volume = 1f;
    }
	
	public bool IsPlaying()
	{
		return audioSource.isPlaying;
	}
    
    public void PlaySoundRandom(string[] soundNames)
    {
        // The int overload excludes its upper bound, so any entry can be picked.
        int index = Random.Range(0, soundNames.Length);
        PlaySound(soundNames, index, false);
    }
	
	public void PlaySoundRandomVolume(string[] soundNames, float fvolume)
	{
		int index = Random.Range(0, soundNames.Length);
        PlaySound(soundNames, index, false);
		
		// This volume stays on the shared source until the next PlaySound resets it.
		audioSource.volume = fvolume;
	}
}
