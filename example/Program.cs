// The start: does the engine's part on this machine. It loads the screen, runs frames of 1/30 s and
// takes a player's commands from standard input, one a line.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Engine.Load(Path.Combine(AppContext.BaseDirectory, "Game.txt"));
		Engine.Step();
		string line;
		while (!Engine.m_bQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			string arg = words.Length > 1 ? words[1] : string.Empty;
			if (words[0] == "tap")
				Console.WriteLine(Engine.Tap(arg) ?? "tapped " + arg);
			else if (words[0] == "key" && Enum.TryParse(arg, out KeyCode key))
				Engine.ReleaseKey(key);
			else if (words[0] == "wait")
				Engine.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
			else if (words[0] == "background")
				Engine.Background();
			else if (words[0] == "look")
				Look();
			else if (words[0] == "quit")
				break;
			else if (words[0].Length > 0)
				Console.WriteLine("commands: tap NAME, key Escape|A|B|C, wait SECONDS, background, look, quit");
			if (words[0] == "tap" || words[0] == "key" || words[0] == "background")
				Engine.Step();
		}
		if (!Engine.m_bQuit)
			Engine.Quit();
	}

	static void Look()
	{
		foreach (GameObject obj in Engine.m_Live)
			if (obj.transform.parent == null)
				Show(obj.transform, 0);
		Console.WriteLine("language: " + Localization.language);
	}

	static void Show(Transform trans, int depth)
	{
		string line = new string('\t', depth) + trans.name;
		if (trans.localPosition.x != 0 || trans.localPosition.y != 0)
			line += " @" + trans.localPosition;
		foreach (Component comp in trans.gameObject.GetComponents<Component>())
		{
			Behaviour behaviour = comp as Behaviour;
			string state = behaviour != null && !behaviour.enabled || comp is Collider && !((Collider)comp).enabled ? " (off)" : string.Empty;
			if (comp is UILabel)
				line += " | label \"" + ((UILabel)comp).text + "\"" + state;
			else if (comp is UISprite)
				line += " | sprite " + ((UISprite)comp).spriteName + (state.Length > 0 ? " hidden" : " shown");
			else if (comp is UISlider)
				line += " | slider " + ((UISlider)comp).value.ToString("0.00");
			else if (comp is UILocalize)
				line += " | key " + ((UILocalize)comp).key;
			else if (comp is UIButtonMessage)
				line += " | button " + ((UIButtonMessage)comp).functionName;
			else if (comp is Animator)
				line += " | animator " + ((Animator)comp).m_strTrigger;
			else if (comp is AudioSource)
			{
				AudioSource audio = (AudioSource)comp;
				line += " | sound" + (audio.mute ? " muted" : string.Empty) + state + (audio.m_LastClip == null ? string.Empty : " " + audio.m_LastClip.name);
			}
			else if (comp is Camera)
				line += " | camera size " + ((Camera)comp).orthographicSize;
			else if (comp is BoxCollider)
				line += state.Length > 0 ? " | collider off" : string.Empty;
			else if (!(comp is Transform))
				line += " | " + comp.GetType().Name + state;
		}
		Console.WriteLine(line);
		for (int i = 0; i < trans.childCount; i++)
			Show(trans.GetChild(i), depth + 1);
	}
}
