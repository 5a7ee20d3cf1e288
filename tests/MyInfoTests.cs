/*
 * Pins the pure rules of a MyInfo component and one SoundEffect behaviour. The rules covered are
 * the level-banded upgrade damage, the damage text format, the added drop-ball count by level and
 * the range of random skill points. xUnit builds a new class instance for each test, so each test
 * gets its own component.
 */
using UnityEngine;
using Xunit;

public class MyInfoRules
{
	readonly MyInfo m_Info = new GameObject("MyInfo").AddComponent<MyInfo>();

	[Fact]
	public void UpDamageFollowsTheLevelBands()
	{
		// Band edges: 46 gives 2 and 47 gives 10, and 226 gives 100 and 227 gives 1000. From 1007
		// on, the value falls back to 0.
		Assert.Equal(0, m_Info.GetUpDamage(1));
		Assert.Equal(2, m_Info.GetUpDamage(2));
		Assert.Equal(2, m_Info.GetUpDamage(46));
		Assert.Equal(10, m_Info.GetUpDamage(47));
		Assert.Equal(100, m_Info.GetUpDamage(226));
		Assert.Equal(1000, m_Info.GetUpDamage(227));
		Assert.Equal(20000, m_Info.GetUpDamage(407));
		Assert.Equal(120000, m_Info.GetUpDamage(1006));
		Assert.Equal(0, m_Info.GetUpDamage(1007));
	}

	[Fact]
	public void DamageTextIsPlainThenKThenDottedM()
	{
		// Below 10000 the number prints as it is, keeping its fraction. 999999 keeps three
		// decimals of K, while a million shows two decimals of M.
		Assert.Equal("9999", m_Info.GetDamageSrt(9999));
		Assert.Equal("9999.5", m_Info.GetDamageSrt(9999.5f));
		Assert.Equal("25K", m_Info.GetDamageSrt(25000));
		Assert.Equal("990K", m_Info.GetDamageSrt(990000));
		Assert.Equal("12.34M", m_Info.GetDamageSrt(12345678));
		Assert.Equal("123.45M", m_Info.GetDamageSrt(123456789));
		Assert.Equal("999.999K", m_Info.GetDamageSrt(999999));
		Assert.Equal("1.00M", m_Info.GetDamageSrt(1000000));
	}

	[Fact]
	public void AOneShotLeavesALoopedClipLooping()
	{
		SoundEffect.Instance.PlaySound(SoundEffect.Gem, 0, true);
		SoundEffect.Instance.PlaySoundRandom(SoundEffect.Ball);
		// After the random one-shot, both the loop flag and the clip name still belong to the
		// looped Gem sound.
		Assert.True(SoundEffect.audioSource.loop);
		Assert.Equal("Gem", SoundEffect.audioSource.clip.name);
	}

	[Fact]
	public void MoreBurstLanesByLevel()
	{
		Assert.Equal(3, m_Info.GetAddMaxDropBall(0));
		Assert.Equal(0, m_Info.GetAddMaxDropBall(10));
		Assert.Equal(1, m_Info.GetAddMaxDropBall(11));
		Assert.Equal(1, m_Info.GetAddMaxDropBall(30));
		Assert.Equal(2, m_Info.GetAddMaxDropBall(50));
		Assert.Equal(3, m_Info.GetAddMaxDropBall(51));
	}

	[Fact]
	public void SkillPointRangesFromTwoToNine()
	{
		System.Collections.Generic.HashSet<int> seen = new System.Collections.Generic.HashSet<int>();
		// 3000 draws make each value from 2 to 9 all but certain to appear, and the set comparison
		// rejects any value outside that range.
		for (int i = 0; i < 3000; i++)
			seen.Add(m_Info.GetAddSkillPoint());
		Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9 }, new System.Collections.Generic.SortedSet<int>(seen));
	}
}
