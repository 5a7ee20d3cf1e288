using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game anew with saved values of its own, and plays it as a player does.
public class Play : IDisposable
{
	static readonly string s_strPrefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".txt");
	protected readonly StringWriter m_Out = new StringWriter();

	public Play()
	{
		PlayerPrefs.m_strPath = s_strPrefs;
		File.Delete(s_strPrefs);
		Console.SetOut(m_Out);
		Engine.m_nErrors = 0;
		CameraShake.shake = 0;
		Launch();
	}

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Equal(0, Engine.m_nErrors);
	}

	protected static void Launch()
	{
		Engine.Load(Path.Combine(AppContext.BaseDirectory, "Game.txt"));
		Engine.Step();
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }
	protected static float Bar(string name) { return Find(name).GetComponent<UISlider>().value; }
	protected static string Trigger(string name) { return Find(name).GetComponentInChildren<Animator>().m_strTrigger; }
	protected static bool Shown(string name) { return Find(name).GetComponent<UISprite>().enabled; }
	protected static int Saved(string key) { return PlayerPrefs.GetInt(key); }

	protected static void Tap(string name)
	{
		Assert.Null(Engine.Tap(name));
		Engine.Step();
	}

	protected static void Key(KeyCode key, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Engine.ReleaseKey(key);
			Engine.Step();
		}
	}

	protected static void StartStage()
	{
		Tap("Button (Start)");
		Engine.Wait(1.1f);
	}

	protected static GameObject[] Runes(Func<string, bool> kind)
	{
		return Engine.m_Live.FindAll(obj => obj.GetComponent<BoxCollider>() != null && obj.GetComponent<BoxCollider>().enabled &&
			obj.GetComponent<UIButtonMessage>() != null && obj.GetComponent<UIButtonMessage>().functionName.StartsWith("OnRunePress") &&
			kind(obj.GetComponent<UIButtonMessage>().functionName)).ToArray();
	}

	static bool Normal(string function) { return char.IsDigit(function[11]); }

	// Waits for a touchable rune of a kind, and keeps the stage going meanwhile by touching the runes
	// of gauges 2 and 3 before they fall out.
	protected static GameObject WaitRune(Func<string, bool> kind)
	{
		for (int i = 0; i < 30 * 40; i++)
		{
			GameObject[] found = Runes(kind);
			if (found.Length > 0)
				return found.OrderBy(rune => rune.transform.position.y).Last();
			foreach (GameObject rune in Runes(f => f[11] == '2' || f[11] == '3'))
				if (rune.transform.position.y < -200)
					Touch(rune);
			Engine.Step();
		}
		throw new Exception("no such rune came");
	}

	// Touches a rune within the frame, as its handler runs at the touch.
	protected static void Touch(GameObject rune)
	{
		Assert.Null(Engine.Tap(rune.name));
	}

	protected static void TapNormalRune()
	{
		Touch(WaitRune(Normal));
	}
}
