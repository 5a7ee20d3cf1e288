using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void PauseFreezesTheStageUntilResumeAndHomeKeepsANewBest()
	{
		StartStage();
		Tap("Pause");
		Assert.NotNull(Find("Resume"));
		float fTime = Bar("Progress Bar (Time)");
		GameObject rune = Runes(f => true)[0];
		Touch(rune);
		Engine.Wait(1);
		Assert.Equal(fTime, Bar("Progress Bar (Time)"));
		Assert.True(rune.GetComponent<UISprite>().enabled);
		Tap("Resume");
		Assert.Null(Find("Resume"));
		Engine.Wait(0.5f);
		Assert.True(Bar("Progress Bar (Time)") < fTime);
		Key(KeyCode.A);
		Engine.Background();
		Engine.Step();
		Tap("Home");
		Assert.Equal(1, Saved("SaveKillMon"));
		Assert.Null(Find("InGame Time"));
		Assert.NotNull(Find("Button (Start)"));
	}

	[Fact]
	public void ReStartFromPauseBeginsANewStage()
	{
		StartStage();
		Key(KeyCode.A);
		Key(KeyCode.Escape);
		Tap("ReStart");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("", Text("Label (KilledMob)"));
		Assert.Equal("1", Text("Label (TopScore)"));
		Engine.Wait(1.1f);
		Assert.Equal(6, Runes(f => true).Length);
	}

	[Fact]
	public void TheBackKeyClosesEachPopupThenExits()
	{
		Tap("Button (Upgrade)");
		Key(KeyCode.Escape);
		Assert.Equal("Close Upgrade", Trigger("Start"));
		Engine.Wait(0.6f);
		Tap("Button (Option)");
		Key(KeyCode.Escape);
		Assert.Equal("Close Option", Trigger("Start"));
		Tap("Button (Archive)");
		Key(KeyCode.Escape);
		Assert.Equal("Close Shop", Trigger("Start"));
		Engine.Wait(0.6f);
		Assert.Null(Find("Shop"));
		Assert.False(Engine.m_bQuit);
		Key(KeyCode.Escape);
		Assert.Contains("SDK: exit", m_Out.ToString());
		Assert.True(Engine.m_bQuit);
	}

	[Fact]
	public void AnUpgradeSpendsGemsForLevelAndAttack()
	{
		Tap("Button (Upgrade)");
		Assert.Equal(new[] { "0", "1", "10", "10", "12" }, new[] { Text("Label (MyGem)"), Text("Label (MyLv)"), Text("Label (MyDmg)"), Text("Label (UpgradeGem)"), Text("Label (UpgradeDmg)") });
		Assert.False(Shown("Sprite (RedBtn)"));
		Assert.True(Shown("Sprite (RedBtn) Disable"));
		Assert.NotNull(Engine.Tap("Btn (Upgrade)"));
		Tap("Btn (UpgradeClose)");
		Engine.Wait(0.6f);
		Key(KeyCode.C);
		Tap("Button (Upgrade)");
		Assert.True(Shown("Sprite (RedBtn)"));
		Tap("Btn (Upgrade)");
		Assert.Equal(new[] { "9990", "2", "12", "14", "14" }, new[] { Text("Label (MyGem)"), Text("Label (MyLv)"), Text("Label (MyDmg)"), Text("Label (UpgradeGem)"), Text("Label (UpgradeDmg)") });
		Assert.Equal(12, Saved("SaveCharAtk"));
		Assert.NotNull(Find("Fx Upgrade"));
	}

	[Fact]
	public void OptionsMuteTheirSoundsAndFlagsSetTheLanguage()
	{
		Tap("Button (Option)");
		Assert.Equal("Tap Option", Trigger("Start"));
		Tap("Music");
		Assert.True(Find("Sound Bgm").GetComponent<AudioSource>().mute);
		Assert.True(Find("Sound Env").GetComponent<AudioSource>().mute);
		Assert.False(Find("Sound TickTock").GetComponent<AudioSource>().mute);
		Assert.True(Shown("Sprite (MusicOff)"));
		Tap("FxSound");
		Assert.True(Find("Sound TickTock").GetComponent<AudioSource>().mute);
		Assert.Equal(0, NGUITools.soundVolume);
		Assert.True(Shown("Sprite (FxSoundOff)"));
		Tap("Music");
		Assert.False(Find("Sound Bgm").GetComponent<AudioSource>().mute);
		Assert.True(Find("Sound TickTock").GetComponent<AudioSource>().mute);
		Tap("Flag-0");
		Assert.Equal("Korean", Localization.language);
		Tap("Flag-5");
		Assert.Equal("Chinese", Localization.language);
		Tap("Flag-7");
		Assert.Equal(7, Saved("SaveLanguage"));
		Assert.Equal("Russian", Localization.language);
		Tap("Btn (OptionClose)");
		Assert.Equal("Close Option", Trigger("Start"));
	}

	[Fact]
	public void TheShopAsksBillingWhichAnswersUnpaid()
	{
		Tap("Button (Archive)");
		for (int i = 1; i <= 4; i++)
			Tap("Btn (BuyGem)-" + i);
		for (int i = 0; i < 4; i++)
			Assert.Contains("Billing: item " + i + " unpaid", m_Out.ToString());
		Assert.Equal(0, Saved("SaveGem"));
	}

	[Fact]
	public void AboutUsAndMoreGamesReachTheSdk()
	{
		Tap("Button (AboutUs)");
		Tap("Button (Leaderboad)");
		Assert.Contains("SDK: about us", m_Out.ToString());
		Assert.Contains("SDK: more games", m_Out.ToString());
	}

	[Fact]
	public void TheHudViewSwitches()
	{
		StartStage();
		Tap("Sprite (Base)");
		Assert.Equal("Optimize", Trigger("InGame Time"));
		Tap("Sprite (Optimize)");
		Assert.Equal("BackToBase", Trigger("InGame Time"));
	}

	[Fact]
	public void TestKeysKillAddGemsAndReset()
	{
		StartStage();
		Key(KeyCode.A);
		Assert.Equal("1", Text("Label (KilledMob)"));
		Assert.NotNull(Find("Monster-2"));
		Key(KeyCode.C);
		Assert.Equal(10001, Saved("SaveGem"));
		Key(KeyCode.B);
		Assert.Equal(0, Saved("SaveGem"));
		Assert.Equal(1, Saved("SaveCharLv"));
		Assert.Equal(10, Saved("SaveCharAtk"));
	}

	[Fact]
	public void ProgressIsThereAfterARestart()
	{
		Key(KeyCode.C);
		Tap("Button (Upgrade)");
		Tap("Btn (Upgrade)");
		Tap("Btn (UpgradeClose)");
		Tap("Button (Option)");
		Tap("Flag-0");
		Tap("Btn (OptionClose)");
		StartStage();
		Key(KeyCode.A, 35);
		Key(KeyCode.Escape);
		Tap("Home");
		Engine.Quit();
		Localization.language = null;
		Launch();
		Assert.Equal("Korean", Localization.language);
		Tap("Button (Upgrade)");
		Assert.Equal(Saved("SaveGem").ToString(), Text("Label (MyGem)"));
		Assert.True(Saved("SaveGem") > 9990);
		Engine.Wait(0.6f);
		StartStage();
		Assert.Equal("35", Text("Label (TopScore)"));
		Assert.Equal("2", Text("Label (CharLv)"));
		Assert.Equal("12", Text("Label (DMG)"));
		Assert.Equal("2", Text("Label (Level)"));
	}
}

public class LayoutRules : Play
{
	[Fact]
	public void BadBallTimeFollowsTheLevelBands()
	{
		MyInfo info = MyInfo.Instance;
		for (int i = 0; i < 50; i++)
		{
			Assert.Equal(0, info.GetBadBallTime(1));
			Assert.Contains(info.GetBadBallTime(2), new[] { 10, 12 });
			Assert.Contains(info.GetBadBallTime(5), new[] { 7, 9 });
			Assert.Contains(info.GetBadBallTime(14), new[] { 8, 10 });
			Assert.Contains(info.GetBadBallTime(15), new[] { 7, 9 });
			Assert.Contains(info.GetBadBallTime(59), new[] { 3, 5 });
			Assert.Equal(3, info.GetBadBallTime(60));
		}
	}

	[Fact]
	public void TheCameraTakesTheLargerRatio()
	{
		Screen.width = 960;
		Screen.height = 1000;
		MyInfo.Instance.SetCamera();
		Screen.width = 480;
		Screen.height = 800;
		Assert.Equal(0.8f, Find("Camera").GetComponent<Camera>().orthographicSize);
	}
}
