/*
 * Plays the game end to end through the Play base class. StageTests covers the start screen, the
 * HUD, the result screen and each rune kind. FightTests covers kills, gems, level-ups, the timer
 * and drop speeds. Runes are told apart by their handler name: a gauge digit, or "Gem" or "Fail",
 * sometimes followed by "Fast". Each press of the A key counts as one kill.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins from wiped saved values at the start screen. Tests that set a saved value call
/// Launch again so the game reads it.
/// </summary>
public class StageTests : Play
{
	[Fact]
	public void LaunchShowsTheStartScreen()
	{
		// The language is read at launch; the assertion pins saved index 3 to German.
		PlayerPrefs.SetInt("SaveLanguage", 3);
		Launch();
		foreach (string button in new[] { "Button (Start)", "Button (Upgrade)", "Button (Option)", "Button (AboutUs)", "Button (Archive)", "Button (Leaderboad)" })
			Assert.NotNull(Find(button).GetComponent<UIButtonMessage>().target);
		Assert.False(Shown("Sprite (MusicOff)"));
		Assert.False(Shown("Sprite (FxSoundOff)"));
		Assert.Equal("German", Localization.language);
		Assert.Equal(1, Find("Camera").GetComponent<Camera>().orthographicSize);
		Assert.Equal("", Text("Label (KilledMob)"));
	}

	[Fact]
	public void AStageShowsTheHudTheMonsterAndARuneInEachLane()
	{
		// The saved best kill count shows as the top score as soon as the stage opens.
		PlayerPrefs.SetInt("SaveKillMon", 7);
		Tap("Button (Start)");
		Assert.Equal("7", Text("Label (TopScore)"));
		Assert.Equal("1", Text("Label (CharLv)"));
		Assert.Equal("10", Text("Label (DMG)"));
		Assert.Equal("MobName1", Find("Label (MobName)").GetComponent<UILocalize>().key);
		Assert.Equal("1", Text("Label (Level)"));
		Assert.NotNull(Find("Monster-1"));
		// No runes exist right after Start. After 1.1 s there is one in each of the six lanes, at
		// x of ±35, ±115 and ±185.
		Assert.Empty(Runes(f => true));
		Engine.Wait(1.1f);
		Assert.Equal(new float[] { -185, -115, -35, 35, 115, 185 }, Runes(f => true).Select(r => (float)System.Math.Round(r.transform.position.x)).OrderBy(x => x));
		// After a further 0.3 s the witch has attacked once for the level-one damage of 10, so the
		// monster bar is below full.
		Engine.Wait(0.3f);
		Assert.Equal("CharAttack", Trigger("Witch"));
		Assert.Equal("10", Text("DamageCounter"));
		Assert.True(Bar("Progress Bar (MobHp)") < 1);
	}

	[Fact]
	public void TheResultShowsTheBestAndTheGemsThenShareReplayAndHome()
	{
		Tap("Button (Start)");
		// With no touches, the stage ends on time; whole-second waits reach the result.
		while (Find("Result") == null)
			Engine.Wait(1);
		Assert.Equal("Best Score", Trigger("Result"));
		Assert.Equal(Saved("SaveKillMon").ToString(), Text("Label (My Best Score)"));
		// The witch's own attacks must have killed at least one monster by the end.
		Assert.True(Saved("SaveKillMon") > 0);
		Assert.Equal(Saved("SaveGem").ToString(), Text("Label (Get Gem)"));
		Tap("Button (Share)");
		// Share writes its SDK line to the console, which Play captures in m_Out.
		Assert.Contains("SDK: share the screenshot", m_Out.ToString());
		Tap("Button (Replay)");
		Assert.Null(Find("Result"));
		Assert.NotNull(Find("TopScore"));
		while (Find("Result") == null)
			Engine.Wait(1);
		Tap("Button (Home)");
		Assert.Null(Find("Result"));
		Assert.NotNull(Find("Button (Start)"));
	}

	[Fact]
	public void NormalAndFastRunesFillTheGaugeUntilTheSkillHits()
	{
		StartStage();
		// Each lane's drop speed is rolled at the start, so a stage without fast or slow lanes is started again.
		while (Runes(f => f.EndsWith("Fast")).Length == 0 || Runes(f => !f.EndsWith("Fast")).Length == 0)
		{
			Key(KeyCode.Escape);
			Tap("ReStart");
			Engine.Wait(1.1f);
		}
		// The 0.5 s wait drains some time, so the time gained by the touch shows after the next
		// step.
		GameObject rune = WaitRune(f => f == "OnRunePress1");
		Engine.Wait(0.5f);
		float fTime = Bar("Progress Bar (Time)");
		Touch(rune);
		// A normal rune adds one fifth to its gauge.
		Assert.Equal(0.2f, Bar("Progress (Skill)-1"), 3);
		Assert.False(rune.GetComponent<UISprite>().enabled);
		Assert.StartsWith("Destroy Particle", rune.transform.GetChild(1).name);
		Assert.StartsWith("Ball_", SoundEffect.audioSource.m_LastClip.name);
		Engine.Step();
		Assert.True(Bar("Progress Bar (Time)") > fTime);
		rune = WaitRune(f => f == "OnRunePress1Fast");
		int nPoint = int.Parse(rune.GetComponentsInChildren<UILabel>().First(l => l.name == "SkillPoint").text);
		Touch(rune);
		// A fast rune adds its shown points in fifths, so 2 points take the gauge from 0.2 to 0.6.
		// This is checked only below 4, where the sum stays under a full gauge.
		if (nPoint < 4)
			Assert.Equal((1 + nPoint) / 5f, Bar("Progress (Skill)-1"), 3);
		// Touching gauge-1 runes continues until the skill motion plays. The gauge then empties
		// and the skill hits for 30, three times the level-one damage.
		while (Trigger("Witch") != "Skill-1 Motion")
			Touch(WaitRune(f => f.StartsWith("OnRunePress1")));
		Assert.Equal(0, Bar("Progress (Skill)-1"));
		Assert.NotNull(Find("Skill-1"));
		Assert.Equal("30", Engine.m_Live.FindLast(obj => obj.name == "DamageCounter (Skill)").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AGemRuneGivesLevelTimesCountGems()
	{
		StartStage();
		GameObject gem = WaitRune(f => f == "OnRunePressGem");
		int nGems = Saved("SaveGem");
		// At level 1 the gem rune shows 2, and touching it adds exactly that to the saved gems.
		Assert.Equal("2", gem.GetComponentInChildren<UILabel>().text);
		Touch(gem);
		Assert.Equal(nGems + 2, Saved("SaveGem"));
		Assert.Equal("Gem", SoundEffect.audioSource.m_LastClip.name);
	}

	[Fact]
	public void ARottenRuneFromLevelTwoEmptiesTheGauges()
	{
		PlayerPrefs.SetInt("SaveKillMonLv", 2);
		Launch();
		StartStage();
		Key(KeyCode.A);
		GameObject rotten = WaitRune(f => f == "OnRunePressFail");
		// A gauge is filled first so that the reset has something to empty.
		while (Bar("Progress (Skill)-1") + Bar("Progress (Skill)-2") + Bar("Progress (Skill)-3") == 0)
			TapNormalRune();
		Touch(rotten);
		Assert.Equal(0, Bar("Progress (Skill)-1") + Bar("Progress (Skill)-2") + Bar("Progress (Skill)-3"));
		Assert.Equal("SkillReset", Trigger("InGame Time"));
	}

	[Fact]
	public void ARuneAtTheBottomFailsInItsLaneAndCostsTime()
	{
		StartStage();
		while (true)
		{
			GameObject[] runes = Runes(f => true);
			// Comparing the Fx-Fail count before and after a step finds the frame in which a rune
			// reached the bottom.
			int nFails = Engine.m_Live.Count(obj => obj.name == "Fx-Fail");
			Engine.Step();
			// A rune that starts in that frame clears the fail (CollisionCheck.Start), so such frames are passed over.
			if (Engine.m_Live.Count(obj => obj.name == "Fx-Fail") == nFails || Runes(f => true).Except(runes).Any())
				continue;
			GameObject fail = Engine.m_Live.FindLast(obj => obj.name == "Fx-Fail");
			Assert.Contains(runes, r => r == null && System.Math.Abs(r.transform.position.x - fail.transform.position.x) < 1);
			Engine.Step();
			float fTime = Bar("Progress Bar (Time)");
			string strKills = Text("Label (KilledMob)");
			Engine.Step();
			float fKillBonus = strKills == Text("Label (KilledMob)") ? 0 : 1;
			// The time lost over that step must exceed 0.5/25 of the bar. When the kill count
			// changed in the same step, 1/25 is added back, since a kill gives time.
			Assert.True(fTime - Bar("Progress Bar (Time)") + fKillBonus / 25 > 0.5f / 25);
			return;
		}
	}
}

public class FightTests : Play
{
	// The fall durations of the live runes that are not among those given.
	static float[] NewDurations(params GameObject[] before)
	{
		// Except(before) keeps only runes spawned since the snapshot, so the durations reflect the
		// current speed.
		return Runes(f => true).Except(before).Select(r => r.GetComponent<TweenTransform>().duration).ToArray();
	}

	[Fact]
	public void KillsGiveGemsByKillsThisLevelAndCountOnTheScreen()
	{
		PlayerPrefs.SetInt("SaveKillMonLv", 3);
		Launch();
		StartStage();
		Engine.Wait(1.5f);
		float fTime = Bar("Progress Bar (Time)");
		Key(KeyCode.A);
		Assert.True(Bar("Progress Bar (Time)") > fTime);
		Assert.Equal("3", Text("GemCnt"));
		Key(KeyCode.A, 4);
		// At saved level 3 the first two kills give 3 gems each and the next three give 4 each,
		// for a total of 18.
		Assert.Equal(3 + 3 + 4 + 4 + 4, Saved("SaveGem"));
		Assert.Equal("4", Engine.m_Live.FindLast(obj => obj.name == "GemCnt").GetComponent<UILabel>().text);
		Assert.Equal("5", Text("Label (KilledMob)"));
		Assert.Equal("5", Text("Label (TopScore)"));
		Assert.NotNull(Find("Monster-6"));
		Engine.Wait(0.6f);
		// The level label still reads 3 after the five kills.
		Assert.Equal("3", Text("Label (Level)"));
	}

	[Fact]
	public void ATypeOneMonsterComesWithTheKingPopupAndShakesTheCamera()
	{
		StartStage();
		// Five kills bring no king popup. The sixth kill brings it along with a camera shake,
		// which settles within 0.5 s.
		Key(KeyCode.A, 5);
		Engine.Wait(0.6f);
		Assert.Null(Find("Mob Info (King)"));
		Key(KeyCode.A);
		Engine.Wait(0.6f);
		Assert.NotNull(Find("Mob Info (King)"));
		Assert.NotEqual(0, Find("Camera").transform.localPosition.x);
		Engine.Wait(0.5f);
		Assert.Equal(0, Find("Camera").transform.localPosition.x);
	}

	[Fact]
	public void TheThirtyFifthKillRaisesTheSavedLevel()
	{
		StartStage();
		// After 34 kills the level is still 1; the 35th saves level 2 at once, and the label
		// follows 0.6 s later.
		Key(KeyCode.A, 34);
		Assert.Equal(1, Saved("SaveKillMonLv"));
		Key(KeyCode.A);
		Assert.Equal(2, Saved("SaveKillMonLv"));
		Engine.Wait(0.6f);
		Assert.Equal("2", Text("Label (Level)"));
	}

	[Fact]
	public void TheTimeRunsOutIntoTheResult()
	{
		StartStage();
		float fTime = Bar("Progress Bar (Time)");
		Engine.Wait(1);
		Assert.True(Bar("Progress Bar (Time)") < fTime);
		// The tick-tock sound turns on once the bar falls to 0.15 and turns off again at the
		// result.
		Assert.False(Find("Sound TickTock").GetComponent<AudioSource>().enabled);
		while (Bar("Progress Bar (Time)") > 0.15f)
			Engine.Step();
		Assert.True(Find("Sound TickTock").GetComponent<AudioSource>().enabled);
		while (Find("Result") == null)
			Engine.Step();
		Assert.Null(Find("InGame Time"));
		Assert.False(Find("Sound TickTock").GetComponent<AudioSource>().enabled);
	}

	// Level 29 takes 2.8 s off the drop durations of 4 to 7 s, and level 30 takes 2.9 s.
	[Fact]
	public void DropsKeepTheLevelsSpeedUpFromTheStartThroughTheTenthLevelAndTheFastWindow()
	{
		PlayerPrefs.SetInt("SaveKillMonLv", 29);
		Launch();
		StartStage();
		// Level 29 starts with durations of 2.5 to 4.2 s. After 35 kills, runes spawned 3 s later
		// stay within 1 to 4.1 s.
		Assert.All(NewDurations(), d => Assert.InRange(d, 2.5f, 4.2f));
		Key(KeyCode.A, 35);
		GameObject[] before = Runes(f => true);
		Engine.Wait(3);
		Assert.All(NewDurations(before), d => Assert.InRange(d, 1, 4.1f));
		while (!Find("Sound TickTock").GetComponent<AudioSource>().enabled)
			Engine.Step();
		before = Runes(f => true);
		// The loop stops at the first new rune, or at the result if no rune comes.
		while (NewDurations(before).Length == 0 && Find("Result") == null)
			Engine.Step();
		float[] durations = NewDurations(before);
		Assert.NotEmpty(durations);
		Assert.All(durations, d => Assert.InRange(d, 1, 4.1f));
	}

	[Fact]
	public void AfterASpeedUpPastBothLimitsDropsFallBetweenThem()
	{
		PlayerPrefs.SetInt("SaveKillMonLv", 46);
		Launch();
		StartStage();
		Key(KeyCode.A, 35);
		GameObject[] before = Runes(f => true);
		Engine.Wait(4);
		float[] durations = NewDurations(before);
		Assert.NotEmpty(durations);
		Assert.All(durations, d => Assert.InRange(d, 2.5f, 3.5f));
		// The durations must lie between 2.5 and 3.5 s, and at least one must exceed 2.6 s, so
		// they are not all held at the lower limit.
		Assert.Contains(durations, d => d > 2.6f);
	}
}
