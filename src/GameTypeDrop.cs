/*
 * Runs one round of a lane-based tapping game: six lanes spawn balls that tween from start anchors
 * to end anchors, and tapping a ball either fills one of three skill gauges, grants gems, or
 * resets all gauges. Meanwhile a repeating basic attack drains the current monster's HP. Start
 * builds the menu and lane anchors, and OnStageStart wires the in-game UI, spawns the first
 * monster and rolls lane timings through SetDropBall. After a one-second delay OnStartDropBall
 * fills every lane once and sets m_IsUpdate, which lets Update run per-lane spawn timers and the
 * round clock. NextMon pays gems, may raise the level, starts a burst coroutine and spawns the
 * next monster, while EndGame tears everything down and resets the shared fields.
 */
using UnityEngine;
using System.Collections;

public class GameTypeDrop : MonoBehaviour {

	//InitVariables--------------------------------
	public float m_fPlayTime = 25.0f;
	/// <summary>
	/// Number of shop buttons OnShop wires; button i is found as "Btn (BuyGem)-{i+1}" and sent to
	/// OnShopButton_{i+1}, and handlers 1 to 4 are defined below.
	/// </summary>
	public int BuycontentsMax = 4;
	/// <summary>
	/// Ball prefabs; Start reads the first four names for colour keys, and AddDropBall instantiates
	/// the one at m_nColor (0..3).
	/// </summary>
	public GameObject[] m_ButtonPref;
	/// <summary>
	/// Per-lane spawn interval in seconds, written by SetDropBall for indices 0..5 and compared
	/// with m_fMakeTime in Update, so it needs at least six entries.
	/// </summary>
	public float[] m_fMaxMakeBallTime;
	/// <summary>
	/// Per-lane tween duration in seconds, written by SetDropBall; AddDropBall uses it as the
	/// ball's travel time and treats values under 5 as fast balls.
	/// </summary>
	public float[] m_fMaxRigidDrag;

	/// <summary>
	/// Ring buffer of 100 spawned balls indexed by m_nDropCnt; each ball is named with its slot
	/// index so tap handlers can parse the name back to a slot.
	/// </summary>
	private GameObject[] m_DropBall;
	/// <summary>
	/// Skill-mark overlays, parallel to m_DropBall and indexed by the same slot number.
	/// </summary>
	private GameObject[] MarkObj;
	/// <summary>
	/// The six lane start anchors "Start-01".."Start-06", found once in Start.
	/// </summary>
	private GameObject[] m_ButtonStartPos;
	private GameObject[] ShopContents;
	private GameObject m_BallDestroy;
	private GameObject m_Mon;
	private GameObject m_StartPopup;
	private GameObject m_EndPopup;
	private GameObject m_CharBasicAttack;
	private GameObject m_DamageFx;
	private GameObject m_DamageCount;
	private GameObject m_GameTimeObj;
	private GameObject m_TopScoreObj;
	private GameObject m_PauseObj;
	private GameObject m_FxUpObj;
	private GameObject m_MonInfoObj;
	private GameObject m_SkillObj;
	private GameObject m_CharUpgradePopup;
	private GameObject m_ShopPopup;
	
	/// <summary>
	/// Colour keys taken from the prefab names; GetCheckColor matches sprite prefixes against them
	/// to pick a particle colour.
	/// </summary>
	private string[] m_strColor;
	/// <summary>
	/// Seconds since each lane last spawned, zeroed in OnStartDropBall and after every spawn.
	/// </summary>
	private float[] m_fMakeTime;
	/// <summary>
	/// Round clock counting up toward m_fPlayTime; per-frame penalties add to it and successful
	/// taps or kills subtract from it.
	/// </summary>
	private float m_fTime = 0.0f;
	/// <summary>
	/// Seconds since the last gem ball; Update spawns a gem once this reaches fMSDropTime.
	/// </summary>
	private float m_fGemTime = 0.0f;
	private float m_fBadBallTime = 0.0f;
	/// <summary>
	/// Interval between rotten balls, set per level in NextMon; zero turns rotten balls off, so
	/// m_fBadBallTime only advances while it is nonzero.
	/// </summary>
	private float m_fMakeBadBallTime = 0.0f;
	/// <summary>
	/// HP factor used by AddMob; starts at 10, grows by 5 with each spawned monster and goes back
	/// to 10 on a level-up or EndGame.
	/// </summary>
	private float m_fMonNameVal = 10.0f;
	private float m_fMonHP = 0;
	private float m_fMaxMonHP  = 0;
	/// <summary>
	/// Skill gauge counters; UpdateSkill1..3 fire a skill and reset the matching counter when it
	/// reaches the gauge size.
	/// </summary>
	private float m_fSkill1Cnt = 0;
	private float m_fSkill2Cnt = 0;
	private float m_fSkill3Cnt = 0;
	/// <summary>
	/// Extra amount added to m_fTime on every frame while the current monster is of type 1 or 2;
	/// AddMob sets it per monster.
	/// </summary>
	private float m_fAddMonTime = 0;
	/// <summary>
	/// Extra per-frame clock amount that grows by fDecSpdLV at each level-up within a round.
	/// </summary>
	private float m_fAddMonLvTime = 0;
	/// <summary>
	/// Extra per-frame clock amount that grows by fDecSpdTime every fDecSpdTurm seconds; AddMob
	/// resets it with each new monster.
	/// </summary>
	private float m_fAddDecTime = 0;
	private float m_fCheckDecTime = 0;
	/// <summary>
	/// Nonzero after a burst coroutine changed lane timings; Update uses it to re-roll normal
	/// timings once lane 5 next spawns.
	/// </summary>
	private float m_fDelSpeed = 0;
	/// <summary>
	/// Spawn-interval reduction from the monster level, passed to every SetDropBall call.
	/// </summary>
	private float m_fLvDecTime = 0;
	/// <summary>
	/// Travel-time reduction from the monster level, passed to every SetDropBall call.
	/// </summary>
	private float m_fLvDecSpeed = 0;
	/// <summary>
	/// True while a round is running; gates Update's game logic, OnPause and the Escape handling.
	/// </summary>
	private bool m_IsUpdate = false;
	/// <summary>
	/// Set while a share coroutine is pending so repeated Share taps do not start another.
	/// </summary>
	private bool takeHiResShot = false;
	/// <summary>
	/// True while the remaining time is below fFastStartTime; SetDropBall then shortens every
	/// lane's spawn interval.
	/// </summary>
	private bool m_IsFast = false;
	private bool m_IsOption = false;
	private bool m_IsReplay = false;
	/// <summary>
	/// True from OnStageStart until EndGame; keeps Escape on the menu from calling the exit dialog
	/// during a round.
	/// </summary>
	private bool m_IsStageStart = false;
	private int m_nDropCnt = 0;
	/// <summary>
	/// Ball colour for the whole round, rolled once in OnStartDropBall.
	/// </summary>
	private int m_nColor = 0;
	/// <summary>
	/// Damage anchor chosen by SetCharBasicAttack and reused by OnEndBasicAttack for the hit
	/// effect.
	/// </summary>
	private int m_nDamagePos = 0;
	/// <summary>
	/// Kills this round; m_nCheckMonCnt below counts kills within the current level and wraps at
	/// 35.
	/// </summary>
	private int m_nMonCnt = 0;
	private int m_nCheckMonCnt = 0;
	/// <summary>
	/// Current monster level; each round starts from the saved SaveKillMonLv.
	/// </summary>
	private int m_nMonLv = 1;
	/// <summary>
	/// Gems earned this round, shown on the result popup.
	/// </summary>
	private int m_nGemCnt = 0;
	//---------------------------------------------

	void Awake()
	{
		// Applies the saved sound settings as soon as the object loads, before Start overwrites
		// the flags from the SDK.
		MyInfo.Instance.UpdateSound ();
	}	

	void UpdateLanguage()
	{
		// Maps the saved index 0..10 to a Localization language; any other value leaves the
		// current language unchanged.
		if (MyInfo.Instance.SaveLanguage == 0)
			Localization.language = "Chinese";
		else if (MyInfo.Instance.SaveLanguage == 1)
			Localization.language = "English";
		else if (MyInfo.Instance.SaveLanguage == 2)
			Localization.language = "French";
		else if (MyInfo.Instance.SaveLanguage == 3)
			Localization.language = "German";
		else if (MyInfo.Instance.SaveLanguage == 4)
			Localization.language = "Japanese";
		else if (MyInfo.Instance.SaveLanguage == 5)
			Localization.language = "Korean";
		else if (MyInfo.Instance.SaveLanguage == 6)
			Localization.language = "Turkish";
		else if (MyInfo.Instance.SaveLanguage == 7)
			Localization.language = "Russian";
		else if (MyInfo.Instance.SaveLanguage == 8)
			Localization.language = "Italian";
		else if (MyInfo.Instance.SaveLanguage == 9)
			Localization.language = "Spanish";
		else if (MyInfo.Instance.SaveLanguage == 10)
			Localization.language = "Arabic";
	}

	void Start()
	{
		// Both flags are overwritten from the SDK on every start; SetMusic hides the "off" sprite
		// when a flag is 0, so 0 here goes with sound enabled.
		if( MiguSDKBilling.instance.IsMusicEnabled() )
		{
			MyInfo.Instance.IsBGSound = 0;
			MyInfo.Instance.IsEffSound = 0;
		}
		else
		{
			MyInfo.Instance.IsBGSound = 1;
			MyInfo.Instance.IsEffSound = 1;
		}

		UpdateLanguage ();
		MyInfo.Instance.SetCamera ();
		// The start menu is built first; the arrays below are only used once a stage begins.
		AddStartPopup ();

		m_strColor = new string[4];
		for (int i = 0; i < 4; i++) {
			// Takes the text after the first '-' of each prefab name as its colour key, so a name
			// "X-Y" gives "Y"; a name without '-' would throw here.
			string[] pref_color = m_ButtonPref[i].name.Split (new char[] { '-' });
			m_strColor [i] = pref_color [1];
		}

		m_ButtonStartPos = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			// D2 pads to two digits, giving "Start-01" to "Start-06"; an anchor not found leaves a
			// null slot that AddDropBall would later read.
			string strName = string.Format ("Start-{0:D2}", i + 1);
			GameObject ObjStartPos = GameObject.Find (strName);
			if (null != ObjStartPos) {
				m_ButtonStartPos [i] = ObjStartPos;
			}
		}

		// Both buffers hold 100 slots; AddDropBall wraps m_nDropCnt back to 0 at 100.
		m_DropBall = new GameObject[100];
		MarkObj = new GameObject[100];
		m_fMakeTime = new float[6];

		// A zero saved value is treated as never set and seeded with level 1, the character
		// manager's base attack and monster level 1.
		if (MyInfo.Instance.SaveCharLv == 0) 
			MyInfo.Instance.SaveCharLv = 1;
		if (MyInfo.Instance.SaveCharAtk == 0) 
			MyInfo.Instance.SaveCharAtk = (int)MyInfo.Instance.GetCharMgr().fCharAtk;
		if (MyInfo.Instance.SaveKillMonLv == 0)
			MyInfo.Instance.SaveKillMonLv = 1;

		// Each round resumes at the highest monster level reached, which NextMon saves on every
		// level-up.
		m_nMonLv = MyInfo.Instance.SaveKillMonLv;
	}

	/// <summary>
	/// Re-rolls each lane's spawn interval and travel time. The stage ranges are shortened by
	/// fDecTime and fDecSpeed, then raised to their lower limits; e.g. fMinMakeTime 2, fDecTime 0.5
	/// and fMinMakeTimeLim 1.8 give 1.5, raised to 1.8. Lanes drawn into IdxList then have their
	/// travel time divided by fAddDecSpeed, and fast mode subtracts fFastAddSpeed from every
	/// interval.
	/// </summary>
	void SetDropBall(float fDecTime, float fDecSpeed, float fAddDecSpeed, int nAddCnt)
	{
		float fMinMakeTime = MyInfo.Instance.GetStageMgr().fMinMakeTime;
		float fMaxMakeTime = MyInfo.Instance.GetStageMgr().fMaxMakeTime;
		float fMinMakeTimeLim = MyInfo.Instance.GetStageMgr().fMinMakeTimeLim;
		float fMaxMakeTimeLim = MyInfo.Instance.GetStageMgr().fMaxMakeTimeLim;

		float fCalMinMakeTime = fMinMakeTime - fDecTime;
		float fCalMaxMakeTime = fMaxMakeTime - fDecTime;

		// The limits only ever raise the shortened values; they never cut a value from above.
		if (fMinMakeTimeLim > fCalMinMakeTime)
			fCalMinMakeTime = fMinMakeTimeLim;
		if (fMaxMakeTimeLim > fCalMaxMakeTime)
			fCalMaxMakeTime = fMaxMakeTimeLim;

		float fMinDropSpeed = MyInfo.Instance.GetStageMgr().fMinDropSpeed;
		float fMaxDropSpeed = MyInfo.Instance.GetStageMgr().fMaxDropSpeed;
		float fMinDropSpeedLim = MyInfo.Instance.GetStageMgr().fMinDropSpeedLim;
		float fMaxDropSpeedLim = MyInfo.Instance.GetStageMgr().fMaxDropSpeedLim;

		float fCalMinDropSpeed = fMinDropSpeed - fDecSpeed;
		float fCalMaxDropSpeed = fMaxDropSpeed - fDecSpeed;

		if (fMinDropSpeedLim > fCalMinDropSpeed)
			fCalMinDropSpeed = fMinDropSpeedLim;
		if (fMaxDropSpeedLim > fCalMaxDropSpeed)
			fCalMaxDropSpeed = fMaxDropSpeedLim;

		bool IsOp = false;
		int count = 0;
		System.Collections.Generic.List<int> IdxList = new System.Collections.Generic.List<int> ();
		// Draws nAddCnt distinct lanes out of 0..5. Duplicates are skipped without counting, so
		// the loop ends only when nAddCnt is 6 or less. When nAddCnt is 0 it still picks one lane,
		// but the lane loop below ignores the list in that case.
		while (!IsOp) {
			int nIdx = Random.Range (0, 6);
			if (false == IdxList.Contains (nIdx)) {

				IdxList.Add (nIdx);
				count++;

				if (count >= nAddCnt) {
					IsOp = true;
				}
			}
		}

		// Each lane gets its own random roll from the same clamped ranges, so lanes fall at
		// different speeds and rates.
		for (int i = 0; i < 6; i++) {
			float fMakeTime = 0.0f;
			float fDrag = 0.0f;

			fDrag = Random.Range (fCalMinDropSpeed, fCalMaxDropSpeed); 

			fMakeTime = Random.Range (fCalMinMakeTime, fCalMaxMakeTime);

			// Burst lanes fall faster: a travel time of 6 with fAddDecSpeed 2 becomes 3, and 1.5
			// would become 0.75, which is raised to the floor of 1 second.
			if (nAddCnt != 0 && IdxList.Contains (i) && fAddDecSpeed != 0) {
				fDrag = fDrag / fAddDecSpeed;
				if (fDrag < 1) {
					fDrag = 1;
				}
			}

			// The fast bonus is subtracted after the clamp above, so in fast mode an interval can
			// end up below fMinMakeTimeLim.
			if (!m_IsFast) {
				m_fMaxMakeBallTime [i] = fMakeTime;
			} else {
				float fAddSpeed = MyInfo.Instance.GetStageMgr().fFastAddSpeed;
				m_fMaxMakeBallTime [i] = fMakeTime - fAddSpeed;
			}
			m_fMaxRigidDrag [i] = fDrag;
		}
		IdxList.Clear ();
	}

	/// <summary>
	/// Spawns monster nID+1 under "Monster", replaces the info popup and computes its HP. If the
	/// prefab "Monster-{nID+1}" does not load, the round ends with the result popup instead.
	/// </summary>
	void AddMob(int nID)
	{
		GameObject MonsterObj = GameObject.Find ("Monster");
		string MonsterName = string.Format ("Prefabs/Monster/Monster-{0:N0}", nID + 1); 
		if (null != Resources.Load (MonsterName)) {
			m_Mon = (GameObject)Instantiate (Resources.Load (MonsterName));
			m_Mon.transform.parent = MonsterObj.transform;
			m_Mon.transform.localPosition = new Vector3 (0, 0, 0);
			m_Mon.transform.localScale = new Vector3 (1, 1, 1);
			
			// The old info popup plays its Die animation and is removed half a second later, while
			// the new one is created at once.
			if (null != m_MonInfoObj) {
				Animator Anim = m_MonInfoObj.GetComponentInChildren<Animator>();
				Anim.SetTrigger("Die");
				Destroy(m_MonInfoObj, 0.5f);
			}

			// Type 0 is a normal monster; types 1 and 2 get the King popup, a camera shake and an
			// extra per-frame clock drain below.
			int nType = MyInfo.Instance.GetMonMgr ().m_nMonType[nID];

			GameObject Popup = GameObject.Find ("Popup");
			if (nType == 1 || nType == 2)
			{
				m_MonInfoObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Mob Info (King)"));
				// Started by name so it runs as a coroutine; the shake begins 0.3 seconds after
				// the spawn.
				StartCoroutine("OnCamShake", 0.3f);
			}
			else
				m_MonInfoObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Mob Info"));

			m_MonInfoObj.transform.parent = Popup.transform;
			m_MonInfoObj.transform.localPosition = new Vector3 (0, 0, 0);
			m_MonInfoObj.transform.localScale = new Vector3 (1, 1, 1);

			UILocalize[] Locals = m_MonInfoObj.GetComponentsInChildren<UILocalize> ();
			for (int i = 0; i < Locals.Length; i++) {
				if (Locals [i].name.CompareTo (string.Format ("Label (MobName)")) == 0) {
					// Sets the localisation key for the name label, e.g. nID 4 gives "MobName5".
					Locals [i].key = string.Format ("MobName{0:N0}", nID + 1);
					break;
				}
			}
			
			UILabel[] LvLabels = m_MonInfoObj.GetComponentsInChildren<UILabel> ();
			for (int i = 0; i < LvLabels.Length; i++) {
				if (LvLabels [i].name.CompareTo (string.Format ("Label (Level)")) == 0) {
					LvLabels[i].text = m_nMonLv.ToString ();
					break;
				}
			}

			float fGrade = MyInfo.Instance.GetMonMgr().m_nGrade;
			float fMonTypeVal = MyInfo.Instance.GetMonMgr().m_fMonTypeVal[nType];
			float fMonHpCon = MyInfo.Instance.GetMonMgr().m_fMonHpCon[nType];
			int nLvCon = MyInfo.Instance.GetMonMgr().m_nLvCon[nType];
			float fLVcommon = MyInfo.Instance.GetMonMgr().m_fLVcommon;

			// HP is (grade*HpCon + NameVal*lv^2 [+ LvCon*lv^3/LVcommon above level 1]) * (1 +
			// TypeVal*NameVal + (200 - NameVal)/1000). At level 1 with grade*HpCon 100, TypeVal 0
			// and NameVal 10 that is 110 * 1.19 = 130.9. The lv^3 term multiplies in int before
			// the float division.
			if (m_nMonLv > 1)
				m_fMonHP = (fGrade * fMonHpCon + m_fMonNameVal * m_nMonLv * m_nMonLv + nLvCon * m_nMonLv * m_nMonLv * m_nMonLv / fLVcommon) * 
							(1.0f + fMonTypeVal * m_fMonNameVal + (200.0f - m_fMonNameVal) / 1000); 
			else 
				m_fMonHP = (fGrade * fMonHpCon + m_fMonNameVal * m_nMonLv * m_nMonLv) * 
							(1.0f + fMonTypeVal * m_fMonNameVal + (200.0f - m_fMonNameVal) / 1000); 

			m_fMaxMonHP = m_fMonHP;
			// Each new monster in a level gets a larger factor, so later monsters in the level
			// have more HP.
			m_fMonNameVal += 5.0f;

			// The decay timers restart with each monster, so the growing clock drain from
			// m_fAddDecTime begins again at zero.
			m_fCheckDecTime = 0;
			m_fAddDecTime = 0;
			m_fAddMonTime = 0;
			if (nType == 1) {
				m_fAddMonTime = MyInfo.Instance.GetStageMgr().fDecSpdMB;
			} 
			else if (nType == 2) {
				m_fAddMonTime = MyInfo.Instance.GetStageMgr().fDecSpdBoss;
			} 
		} else {
			EndGame (true);
		}
	}

	IEnumerator OnCamShake(float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		// Sets the shared static shake value after the delay; CameraShake reads it.
		CameraShake.shake = 1;
	}

	/// <summary>
	/// Rebuilds the start menu under "Popup" and points its buttons at this object. For the six
	/// prefab buttons only the target is set, so the handler names come from the prefab. Option
	/// controls and flags are found by name across the scene and each gets a newly added
	/// UIButtonMessage on every call.
	/// </summary>
	void AddStartPopup()
	{
		if (null != m_StartPopup) {
			Destroy(m_StartPopup);
		}

		GameObject Popup = GameObject.Find ("Popup");
		m_StartPopup = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Start"));
		m_StartPopup.transform.parent = Popup.transform;
		m_StartPopup.transform.localPosition = new Vector3 (0, 0, 0);
		m_StartPopup.transform.localScale = new Vector3 (1, 1, 1);

		UIButtonMessage[] Messages = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages.Length; i++) {
			if (Messages [i].name.CompareTo (string.Format ("Button (Start)")) == 0) {
				Messages[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages1 = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages1.Length; i++) {
			if (Messages1 [i].name.CompareTo (string.Format ("Button (Upgrade)")) == 0) {
				Messages1[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages2 = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages2.Length; i++) {
			if (Messages2 [i].name.CompareTo (string.Format ("Button (Option)")) == 0) {
				Messages2[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages3 = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages3.Length; i++) {
			if (Messages3 [i].name.CompareTo (string.Format ("Button (AboutUs)")) == 0) {
				Messages3[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages4 = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages4.Length; i++) {
			if (Messages4 [i].name.CompareTo (string.Format ("Button (Archive)")) == 0) {
				Messages4[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages5 = m_StartPopup.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages5.Length; i++) {
			if (Messages5 [i].name.CompareTo (string.Format ("Button (Leaderboad)")) == 0) {
				Messages5[i].target = gameObject;
				break;
			}
		}

		//Option---------------------
		GameObject OptionCloseBtn = GameObject.Find ("Btn (OptionClose)");
		UIButtonMessage OptionClose = OptionCloseBtn.AddComponent<UIButtonMessage> ();
		OptionClose.target = gameObject;
		OptionClose.functionName = "OnCloseOption";

		GameObject MusicBtn = GameObject.Find ("Music");
		UIButtonMessage MusicMsg = MusicBtn.AddComponent<UIButtonMessage> ();
		MusicMsg.target = gameObject;
		MusicMsg.functionName = "OnMusic";

		GameObject FxSoundBtn = GameObject.Find ("FxSound");
		UIButtonMessage FxSoundMsg = FxSoundBtn.AddComponent<UIButtonMessage> ();
		FxSoundMsg.target = gameObject;
		FxSoundMsg.functionName = "OnFxSound";

		// Brings the off-sprites in line with the flags that Start may have just overwritten.
		SetMusic ();
		SetFxSound ();

		// Flag-0..Flag-10 call OnFlag0..OnFlag10; those handlers store the language index, with
		// Flag-0 and Flag-5 swapped relative to their numbers.
		for (int i = 0; i < 11; i++) {
			string strName = string.Format ("Flag-{0:N0}", i);
			GameObject FlagObj = GameObject.Find (strName);
			UIButtonMessage FlagMsg = FlagObj.AddComponent<UIButtonMessage> ();
			FlagMsg.target = gameObject;
			FlagMsg.functionName = "OnFlag" + i;
		}

		GameObject LabelObj = GameObject.Find ("Label (KilledMob)");
		UILabel Label = LabelObj.GetComponent<UILabel> ();
		// Clears the kill counter left from the last round; SetKillMonCnt fills it again during
		// play.
		Label.text = string.Empty;
	}

	void SetMusic()
	{
		GameObject MusicOffObj = GameObject.Find ("Sprite (MusicOff)");
		UISprite Toggle = MusicOffObj.GetComponent<UISprite> ();
		// The "off" sprite is shown whenever the flag is nonzero.
		if (MyInfo.Instance.IsBGSound == 0)
			Toggle.enabled = false;
		else
			Toggle.enabled = true;
	}

	void OnMusic()
	{
		// Toggles the flag, applies it through UpdateSound and then refreshes the sprite, in that
		// order so the sprite shows the new state.
		if (MyInfo.Instance.IsBGSound == 0)
			MyInfo.Instance.IsBGSound = 1;
		else 
			MyInfo.Instance.IsBGSound = 0;
		
		MyInfo.Instance.UpdateSound ();
		SetMusic ();
	}

	void SetFxSound()
	{
		GameObject FxSoundOffObj = GameObject.Find ("Sprite (FxSoundOff)");
		UISprite Toggle = FxSoundOffObj.GetComponent<UISprite> ();
		if (MyInfo.Instance.IsEffSound == 0)
			Toggle.enabled = false;
		else
			Toggle.enabled = true;
	}

	void OnFxSound()
	{
		if (MyInfo.Instance.IsEffSound == 0)
			MyInfo.Instance.IsEffSound = 1;
		else 
			MyInfo.Instance.IsEffSound = 0;
		
		MyInfo.Instance.UpdateSound ();
		SetFxSound ();
	}

	void OnFlag0()
	{
		// Flag-0 stores index 5 (Korean in UpdateLanguage), while OnFlag5 stores 0 (Chinese).
		MyInfo.Instance.SaveLanguage = 5;
		UpdateLanguage ();
	}

	void OnFlag1()
	{
		MyInfo.Instance.SaveLanguage = 1;
		UpdateLanguage ();
	}

	void OnFlag2()
	{
		MyInfo.Instance.SaveLanguage = 2;
		UpdateLanguage ();
	}

	void OnFlag3()
	{
		MyInfo.Instance.SaveLanguage = 3;
		UpdateLanguage ();
	}

	void OnFlag4()
	{
		MyInfo.Instance.SaveLanguage = 4;
		UpdateLanguage ();
	}

	void OnFlag5()
	{
		MyInfo.Instance.SaveLanguage = 0;
		UpdateLanguage ();
	}

	void OnFlag6()
	{
		MyInfo.Instance.SaveLanguage = 6;
		UpdateLanguage ();
	}

	void OnFlag7()
	{
		MyInfo.Instance.SaveLanguage = 7;
		UpdateLanguage ();
	}

	void OnFlag8()
	{
		MyInfo.Instance.SaveLanguage = 8;
		UpdateLanguage ();
	}

	void OnFlag9()
	{
		MyInfo.Instance.SaveLanguage = 9;
		UpdateLanguage ();
	}

	void OnFlag10()
	{
		MyInfo.Instance.SaveLanguage = 10;
		UpdateLanguage ();
	}

	/// <summary>
	/// Builds the result popup. EndGame calls this before it resets m_nMonCnt and m_nGemCnt, so the
	/// popup reads this round's kills and gems.
	/// </summary>
	void AddEndPopup()
	{
		if (null != m_EndPopup) {
			Destroy(m_EndPopup);
		}
		
		GameObject Popup = GameObject.Find ("Popup");
		m_EndPopup = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Result"));
		m_EndPopup.transform.parent = Popup.transform;
		m_EndPopup.transform.localPosition = new Vector3 (0, 0, 0);
		m_EndPopup.transform.localScale = new Vector3 (1, 1, 1);
		
		GameObject Btn1 = GameObject.Find ("Button (Home)");
		UIButtonMessage Msg1 = Btn1.AddComponent<UIButtonMessage> ();
		Msg1.target = gameObject;
		Msg1.functionName = "OnHome";
		
		GameObject Btn2 = GameObject.Find ("Button (Replay)");
		UIButtonMessage Msg2 = Btn2.AddComponent<UIButtonMessage> ();
		Msg2.target = gameObject;
		Msg2.functionName = "OnReplay";
		
		GameObject Btn3 = GameObject.Find ("Button (Share)");
		UIButtonMessage Msg3 = Btn3.AddComponent<UIButtonMessage> ();
		Msg3.target = gameObject;
		Msg3.functionName = "OnShare";

		// A new best kill count is saved here and triggers the popup's best-score animation; an
		// equal count does not.
		if ( MyInfo.Instance.SaveKillMon < m_nMonCnt ) 
		{
			MyInfo.Instance.SaveKillMon = m_nMonCnt; 
			UnityEngine.Animator Anim = m_EndPopup.GetComponentInChildren<Animator>();
			Anim.SetTrigger("Best Score");
		}

		GameObject ScoreLabelObj1 = GameObject.Find ("Label (My Best Score)");
		UILabel ScoreLabel1 = ScoreLabelObj1.GetComponent<UILabel> ();
		ScoreLabel1.text = MyInfo.Instance.SaveKillMon.ToString ();
		
		GameObject ScoreLabelObj2 = GameObject.Find ("Label (Get Gem)");
		UILabel ScoreLabel2 = ScoreLabelObj2.GetComponent<UILabel> ();
		ScoreLabel2.text = m_nGemCnt.ToString ();
	}

	void OnShop()
	{
		// Plays the menu's shop transition, then replaces any open shop popup with a fresh one.
		Animator Anim = m_StartPopup.GetComponentInChildren<UnityEngine.Animator>();
		Anim.SetTrigger("Tap Shop");
		
		if (null != m_ShopPopup) {
			Destroy(m_ShopPopup);
		}
		
		GameObject Popup = GameObject.Find ("Popup");
		m_ShopPopup = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Shop"));
		m_ShopPopup.transform.parent = Popup.transform;
		m_ShopPopup.transform.localPosition = new Vector3 (0, 0, 0);
		m_ShopPopup.transform.localScale = new Vector3 (1, 1, 1);
		
		GameObject CharCloseBtn = GameObject.Find ("Btn (UpgradeClose)");
		UIButtonMessage CharClose = CharCloseBtn.AddComponent<UIButtonMessage> ();
		CharClose.target = gameObject;
		CharClose.functionName = "OnShopClose";

		// Rebuilt on each open; every button gets an added UIButtonMessage whose name selects the
		// handler, e.g. i 0 gives "Btn (BuyGem)-1" and OnShopButton_1.
		ShopContents = new GameObject[BuycontentsMax];
		for (int i = 0; i < BuycontentsMax; i++) {
			string strName = string.Format ("Btn (BuyGem)-{0:N0}", i + 1);
			ShopContents [i] = GameObject.Find (strName);
			UIButtonMessage ShopMsg = ShopContents [i].AddComponent<UIButtonMessage> ();
			ShopMsg.target = gameObject;
			ShopMsg.functionName = string.Format ("OnShopButton_{0:N0}", i + 1);
		}
	}

	void OnShopButton_1()
	{
		// Button 1 passes product index 0 to the billing manager, so each button's index is one
		// less than its number.
		MyInfo.Instance.GetMiSDKMgr().Billing (0);
	}

	void OnShopButton_2()
	{
		MyInfo.Instance.GetMiSDKMgr().Billing (1);
	}

	void OnShopButton_3()
	{
		MyInfo.Instance.GetMiSDKMgr().Billing (2);
	}

	void OnShopButton_4()
	{
		MyInfo.Instance.GetMiSDKMgr().Billing (3);
	}

	void OnShopClose()
	{
		// Destruction is scheduled half a second out, which leaves time for the close animation
		// triggered just below.
		Destroy (m_ShopPopup, 0.5f);
		Animator Anim1 = m_ShopPopup.GetComponentInChildren<Animator>();
		Anim1.SetTrigger("Upgrade Close");
		
		Animator Anim2 = m_StartPopup.GetComponentInChildren<Animator>();
		Anim2.SetTrigger("Close Shop");
	}

	void OnMoreGame()
	{
		MiguSDKBilling.instance.ShowMoreGames();
	}

	void OnAboutUs()
	{
		MiguSDKBilling.instance.ShowAboutUs();
	}

	void OnHome()
	{
		// Returns from the result screen to a rebuilt start menu.
		Destroy (m_EndPopup);
		AddStartPopup ();
	}

	void OnReplay()
	{
		// m_IsReplay is false here, so OnStageStart raises the music volume again.
		Destroy (m_EndPopup);
		SetKillMonCnt (false);
		OnStageStart ();
	}

	void OnShare() {
		// Ignores Share taps while a capture is already waiting for its frame.
		if( false == takeHiResShot )
		{
			StartCoroutine( ShareScreenshot() );
		}
	}

	public IEnumerator ShareScreenshot() {
		takeHiResShot = true;
		
		// Waits until the frame is fully rendered so the screenshot shows the finished result
		// screen.
		yield return new WaitForEndOfFrame();
		
		MiguSDKBilling.instance.Share_Screenshot();

		takeHiResShot = false;
	}

	void OnCharUpgrade()
	{
		// Plays the menu's upgrade transition, rebuilds the upgrade popup, wires its close and
		// upgrade buttons, then fills in its labels.
		Animator Anim = m_StartPopup.GetComponentInChildren<UnityEngine.Animator>();
		Anim.SetTrigger("Tap Upgrade");

		if (null != m_CharUpgradePopup) {
			Destroy (m_CharUpgradePopup);
		}

		GameObject Popup = GameObject.Find ("Popup");
		m_CharUpgradePopup = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Upgrade"));
		m_CharUpgradePopup.transform.parent = Popup.transform;
		m_CharUpgradePopup.transform.localPosition = new Vector3 (0, 0, 0);
		m_CharUpgradePopup.transform.localScale = new Vector3 (1, 1, 1);

		GameObject CharCloseBtn = GameObject.Find ("Btn (UpgradeClose)");
		UIButtonMessage CharClose = CharCloseBtn.AddComponent<UIButtonMessage> ();
		CharClose.target = gameObject;
		CharClose.functionName = "OnUpClose";

		GameObject CharUpBtn = GameObject.Find ("Btn (Upgrade)");
		UIButtonMessage CharUp = CharUpBtn.AddComponent<UIButtonMessage> ();
		CharUp.target = gameObject;
		CharUp.functionName = "OnUp";

		UpdateCharUp ();
	}

	void OnUpClose()
	{
		// The popup stays alive half a second so its close animation and the menu's return
		// animation can play.
		Destroy (m_CharUpgradePopup, 0.5f);
		Animator Anim1 = m_CharUpgradePopup.GetComponentInChildren<Animator>();
		Anim1.SetTrigger("Upgrade Close");

		Animator Anim2 = m_StartPopup.GetComponentInChildren<Animator>();
		Anim2.SetTrigger("Close Upgrade");
	}

	void OnUp()
	{
		// Only one upgrade effect exists at a time; a new one is made only after the last was
		// destroyed 1.5 seconds in.
		if (null == m_FxUpObj) {
			GameObject Objfx = GameObject.Find ("Upgrade Fx");
			m_FxUpObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/Fx Upgrade"));
			m_FxUpObj.transform.parent = Objfx.transform;
			m_FxUpObj.transform.localPosition = new Vector3 (0, 0, 0);
			m_FxUpObj.transform.localScale = new Vector3 (1, 1, 1);
			Destroy (m_FxUpObj, 1.5f);
		}

		//(m LV * 10) / (LV제곱근(m LV))  <----  식
		int CalUpgrade = Mathf.RoundToInt(MyInfo.Instance.SaveCharLv * 10 / Mathf.Pow (MyInfo.Instance.SaveCharLv, (1.0f / MyInfo.Instance.SaveCharLv)));

		// The cost is taken at the current level before the increment, matching the price
		// UpdateCharUp displayed; e.g. level 2 costs round(20 / 2^0.5) = 14, level 4 costs
		// round(40 / 4^0.25) = 28. This method does not check gems; UpdateCharUp disables the
		// button's collider when SaveGem is below the cost.
		MyInfo.Instance.SaveGem = MyInfo.Instance.SaveGem - CalUpgrade;
		MyInfo.Instance.SaveCharLv++;

		// Attack grows by the upgrade damage for the new level, added on top of the current saved
		// attack.
		int CalDamage = MyInfo.Instance.GetUpDamage(MyInfo.Instance.SaveCharLv);
		MyInfo.Instance.SaveCharAtk = MyInfo.Instance.SaveCharAtk + CalDamage;

		UpdateCharUp ();
	}

	/// <summary>
	/// Refreshes the upgrade popup: current gems, level and damage, the next upgrade's cost, the
	/// damage after it, and whether the button is usable.
	/// </summary>
	void UpdateCharUp()
	{
		GameObject GemObj = GameObject.Find ("Label (MyGem)");
		UILabel GemLabel = GemObj.GetComponent<UILabel> ();
		GemLabel.text = MyInfo.Instance.SaveGem.ToString();

		GameObject LvObj = GameObject.Find ("Label (MyLv)");
		UILabel LvLabel = LvObj.GetComponent<UILabel> ();
		LvLabel.text = MyInfo.Instance.SaveCharLv.ToString();
		
		GameObject DmgObj = GameObject.Find ("Label (MyDmg)");
		UILabel DmgLabel = DmgObj.GetComponent<UILabel> ();
		DmgLabel.text = MyInfo.Instance.GetDamageSrt (MyInfo.Instance.SaveCharAtk);

		GameObject UpgGemObj = GameObject.Find ("Label (UpgradeGem)");
		UILabel UpgGemLabel = UpgGemObj.GetComponent<UILabel> ();
		
		//(m LV * 10) / (LV제곱근(m LV))  <----  식
		int CalUpgrade = Mathf.RoundToInt(MyInfo.Instance.SaveCharLv * 10 / Mathf.Pow (MyInfo.Instance.SaveCharLv, (1.0f / MyInfo.Instance.SaveCharLv)));
		UpgGemLabel.text = CalUpgrade.ToString();

		GameObject UpgDmgObj = GameObject.Find ("Label (UpgradeDmg)");
		UILabel UpgDmgLabel = UpgDmgObj.GetComponent<UILabel> ();
		// Preview uses the upgrade damage of the level after this one, the same amount OnUp will
		// add.
		int CalDamage = MyInfo.Instance.SaveCharAtk + MyInfo.Instance.GetUpDamage(MyInfo.Instance.SaveCharLv + 1);
		UpgDmgLabel.text = MyInfo.Instance.GetDamageSrt (CalDamage);

		// Affordable means SaveGem at least equals the cost; then the red sprite shows and the
		// collider accepts taps, otherwise the disabled sprite shows and taps are blocked.
		if (MyInfo.Instance.SaveGem >= CalUpgrade) {
			GameObject RedObj = GameObject.Find ("Sprite (RedBtn)");
			UISprite RedBtn = RedObj.GetComponent<UISprite> ();
			RedBtn.enabled = true;

			GameObject RedObjDisable = GameObject.Find ("Sprite (RedBtn) Disable");
			UISprite RedBtnDisable = RedObjDisable.GetComponent<UISprite> ();
			RedBtnDisable.enabled = false;

			GameObject UpgObj = GameObject.Find ("Btn (Upgrade)");
			BoxCollider UpgBox = UpgObj.GetComponent<BoxCollider> ();
			UpgBox.enabled = true;
		} 
		else {
			GameObject RedObj = GameObject.Find ("Sprite (RedBtn)");
			UISprite RedBtn = RedObj.GetComponent<UISprite> ();
			RedBtn.enabled = false;

			GameObject RedObjDisable = GameObject.Find ("Sprite (RedBtn) Disable");
			UISprite RedBtnDisable = RedObjDisable.GetComponent<UISprite> ();
			RedBtnDisable.enabled = true;

			GameObject UpgObj = GameObject.Find ("Btn (Upgrade)");
			BoxCollider UpgBox = UpgObj.GetComponent<BoxCollider> ();
			UpgBox.enabled = false;
		}
	}

	void OnCloseOption()
	{
		// The flag lets the Escape chain in Update close the option panel before other popups.
		m_IsOption = false;
		Animator Anim = m_StartPopup.GetComponent<Animator>();
		Anim.SetTrigger("Close Option");
	}

	void OnOption()
	{
		m_IsOption = true;
		Animator Anim = m_StartPopup.GetComponent<Animator>();
		Anim.SetTrigger("Tap Option");
	}

	void OnApplicationPause()
	{
		// Opens the pause menu only while a round is running; OnPause checks the same flag.
		if (m_IsUpdate)
			OnPause ();
	}

	void OnPauseHome()
	{
		GameObject MusicObj = GameObject.Find ("Sound Bgm");
		UnityEngine.Animator Anim = MusicObj.GetComponent<UnityEngine.Animator> ();
		Anim.SetTrigger ("Volume down");

		// The best kill count is saved here because EndGame(false) below skips the result popup,
		// which would otherwise save it.
		if (MyInfo.Instance.SaveKillMon < m_nMonCnt) 
			MyInfo.Instance.SaveKillMon = m_nMonCnt;
		
		Destroy (m_PauseObj);
		// Time scale is restored before EndGame so the following coroutines and destruction timers
		// run normally.
		Time.timeScale = 1.0f;
		EndGame (false);
		AddStartPopup ();
	}

	void OnPauseReplay()
	{
		if (MyInfo.Instance.SaveKillMon < m_nMonCnt) 
			MyInfo.Instance.SaveKillMon = m_nMonCnt;
		
		Destroy (m_PauseObj);
		Time.timeScale = 1.0f;
		// EndGame clears m_IsReplay, so it is set to true only after that call; OnStageStart then
		// skips raising the volume, since the music was never lowered.
		EndGame (false);
		SetKillMonCnt (false);
		// Cancels a first-row spawn that may still be waiting if the pause came within the round's
		// first second.
		StopCoroutine("OnStartDropBall");
		m_IsReplay = true;
		OnStageStart ();
	}

	void OnPauseResume()
	{
		Destroy (m_PauseObj);
		Time.timeScale = 1.0f;
	}

	void OnPause()
	{
		// No pause menu outside a round; Update and OnApplicationPause also rely on this guard.
		if (!m_IsUpdate)
			return;
		
		if (null != m_PauseObj) {
			Destroy (m_PauseObj);
		}
		
		GameObject Popup = GameObject.Find ("Popup");
		m_PauseObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/Pause"));
		m_PauseObj.transform.parent = Popup.transform;
		m_PauseObj.transform.localPosition = new Vector3 (0, 0, 0);
		m_PauseObj.transform.localScale = new Vector3 (1, 1, 1);

		UIButtonMessage[] Messages = m_PauseObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages.Length; i++) {
			if (Messages [i].name.CompareTo (string.Format ("Home")) == 0) {
				Messages[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages1 = m_PauseObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages1.Length; i++) {
			if (Messages1 [i].name.CompareTo (string.Format ("ReStart")) == 0) {
				Messages1[i].target = gameObject;
				break;
			}
		}

		UIButtonMessage[] Messages2 = m_PauseObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages2.Length; i++) {
			if (Messages2 [i].name.CompareTo (string.Format ("Resume")) == 0) {
				Messages2[i].target = gameObject;
				break;
			}
		}

		// Freezing time stops the WaitForSeconds coroutines and Update's round logic, and every
		// tap handler returns early while the scale is 0.
		Time.timeScale = 0.0f;
	}

	/// <summary>
	/// Starts a round: builds the score and time bars, copies the saved attack into the character
	/// manager, fades out the menu, spawns the first monster and rolls the lane timings. The first
	/// balls appear one second later from OnStartDropBall, which also turns on Update's game logic.
	/// </summary>
	void OnStageStart()
	{
		m_IsStageStart = true;

		if (!m_IsReplay) {
			GameObject MusicObj = GameObject.Find ("Sound Bgm");
			UnityEngine.Animator Anim = MusicObj.GetComponent<UnityEngine.Animator> ();
			Anim.SetTrigger ("Volume up");
		}

		Destroy (m_CharUpgradePopup);

		GameObject Popup = GameObject.Find ("Popup");
		m_TopScoreObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/TopScore"));
		m_TopScoreObj.transform.parent = Popup.transform;
		m_TopScoreObj.transform.localPosition = new Vector3 (0, 0, 0);
		m_TopScoreObj.transform.localScale = new Vector3 (1, 1, 1);

		UIButtonMessage[] Messages = m_TopScoreObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages.Length; i++) {
			if (Messages [i].name.CompareTo (string.Format ("Pause")) == 0) {
				Messages[i].target = gameObject;
				break;
			}
		}
		
		UILabel[] ScoreLabels = m_TopScoreObj.GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < ScoreLabels.Length; i++) {
			if (ScoreLabels [i].name.CompareTo (string.Format ("Label (TopScore)")) == 0) {
				ScoreLabels[i].text = MyInfo.Instance.SaveKillMon.ToString();
				break;
			}
		}
		
		// Basic attacks and skills read fCharAtk, so the saved upgraded attack must be copied in
		// before any hit lands.
		MyInfo.Instance.GetCharMgr().fCharAtk = MyInfo.Instance.SaveCharAtk;

		if (null != m_StartPopup) {
			Animator Anim1 = m_StartPopup.GetComponent<Animator>();
			Anim1.SetTrigger("Tap Start");
		}

		if (null != m_StartPopup) {
			// The menu is removed after 1.5 seconds so its "Tap Start" animation can finish.
			Destroy(m_StartPopup, 1.5f);
		}

		StartCoroutine("OnStartDropBall", 1.0f);

		//Mon---------------
		AddMob (m_nCheckMonCnt);

		m_GameTimeObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Popup/InGame Time"));
		m_GameTimeObj.transform.parent = Popup.transform;
		m_GameTimeObj.transform.localPosition = new Vector3 (0, 0, 0);
		m_GameTimeObj.transform.localScale = new Vector3 (1, 1, 1);

		UIButtonMessage[] Messages1 = m_GameTimeObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages1.Length; i++) {
			if (Messages1 [i].name.CompareTo (string.Format ("Sprite (Base)")) == 0) {
				Messages1[i].target = gameObject;
				break;
			}
		}
		
		UIButtonMessage[] Messages2 = m_GameTimeObj.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < Messages2.Length; i++) {
			if (Messages2 [i].name.CompareTo (string.Format ("Sprite (Optimize)")) == 0) {
				Messages2[i].target = gameObject;
				break;
			}
		}

		UILabel[] CharLabels = m_GameTimeObj.GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < CharLabels.Length; i++) {
			if (CharLabels [i].name.CompareTo (string.Format ("Label (CharLv)")) == 0) {
				CharLabels[i].text = MyInfo.Instance.SaveCharLv.ToString();
				break;
			}
		}

		//------------------------
		UILabel[] CharLabels1 = m_GameTimeObj.GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < CharLabels1.Length; i++) {
			if (CharLabels1 [i].name.CompareTo (string.Format ("Label (DMG)")) == 0) {
				CharLabels1[i].text = MyInfo.Instance.GetDamageSrt(MyInfo.Instance.GetCharMgr().fCharAtk);
				break;
			}
		}

		// This gives the lanes their first durations and intervals before OnStartDropBall spawns
		// the first row, less the monster level's decreases that every later roll keeps too.
		m_fLvDecSpeed = MyInfo.Instance.GetStageMgr().fSpeedDec * (m_nMonLv-1);
		// Integer division makes the time reduction step once per ten levels: levels 1..9 give 0
		// and levels 10..19 give one fTimeDec.
		m_fLvDecTime = MyInfo.Instance.GetStageMgr().fTimeDec * (m_nMonLv/10);
		SetDropBall (m_fLvDecTime, m_fLvDecSpeed, 0, 0);
	}

	void OnBase()
	{
		// Switches the time bar's animation between its base and optimised layouts; OnOptimize
		// triggers the way back.
		Animator Anim = m_GameTimeObj.GetComponentInChildren<Animator>();
		Anim.SetTrigger("Optimize");
	}

	void OnOptimize()
	{
		Animator Anim = m_GameTimeObj.GetComponentInChildren<Animator>();
		Anim.SetTrigger("BackToBase");
	}

	IEnumerator OnStartDropBall(float delayTime)
	{
		yield return new WaitForSeconds (delayTime);

		// Zeroing the lane timers makes every lane start its first interval together with this
		// first row.
		for (int i = 0; i < 6; i++) {
			m_fMakeTime [i] = 0;
		}
		
		m_nColor = Random.Range (0, 4);

		if (m_ButtonStartPos != null) {
			for (int i = 0; i < 6; i++) {
				AddDropBall (i, false, false);
			}
		}

		// The basic attack loop begins one second after the first balls.
		StartCoroutine ("OnStartCharBasicAtack", 1.0f);

		// Set last, so Update starts spawning only after the first row exists.
		m_IsUpdate = true;
	}

	/// <summary>
	/// Attacks at once, then restarts itself by name after the delay, which lets
	/// StopCoroutine("OnStartCharBasicAtack") end the loop from other methods.
	/// </summary>
	IEnumerator OnStartCharBasicAtack(float delayTime)
	{
		SetCharBasicAttack ();
		yield return new WaitForSeconds(delayTime);
		StartCoroutine ("OnStartCharBasicAtack", delayTime);
	}

	void SetCharBasicAttack()
	{
		// Without a monster the attack loop stops itself.
		if (null == m_Mon) {
			StopCoroutine("OnStartCharBasicAtack");
			return;
		}

		GameObject CharObj = GameObject.Find ("Witch");
		Animator AnimChar = CharObj.GetComponent<Animator> ();
		AnimChar.SetTrigger ("CharAttack");

		GameObject AttackObj = GameObject.Find ("Attack");
		m_CharBasicAttack = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/Fx-BasicAttack"));
		m_CharBasicAttack.transform.parent = AttackObj.transform;
		m_CharBasicAttack.transform.localPosition = new Vector3 (0, 0, 0);
		m_CharBasicAttack.transform.localScale = new Vector3 (1, 1, 1);

		TweenTransform Trans = m_CharBasicAttack.GetComponent<TweenTransform>(); 
		Trans.from = AttackObj.transform;
		
		// Integer Random.Range excludes the upper bound, so the target is one of "Damage-0" to
		// "Damage-4".
		m_nDamagePos = Random.Range (0, 5);
		string strPos = string.Format ("Damage-{0:N0}", m_nDamagePos);
		GameObject DamagePos = GameObject.Find (strPos);
		
		Trans.to = DamagePos.transform;

		Trans.eventReceiver = gameObject;
		// When the projectile arrives the tween calls OnEndBasicAttack, where the damage is
		// applied.
		Trans.callWhenFinished = "OnEndBasicAttack";
		// With time scale applied, a pause also freezes projectiles in flight.
		Trans.ignoreTimeScale = false;
	}

	/// <summary>
	/// Applies one basic hit: damage number and effect at the anchor chosen by SetCharBasicAttack,
	/// HP reduced by fCharAtk, and the next monster when HP reaches zero or below.
	/// </summary>
	void OnEndBasicAttack()
	{
		if (null == m_Mon) {
			StopCoroutine("OnStartCharBasicAtack");
			return;
		}

		Destroy (m_CharBasicAttack, 1.0f);

		Animator AnimMob = m_Mon.GetComponent<Animator>();
		AnimMob.SetTrigger ("Damage");

		string strPos = string.Format ("Damage-{0:N0}", m_nDamagePos);
		GameObject DamagePos = GameObject.Find (strPos);
		m_DamageFx = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/Fx-Damage"));
		m_DamageFx.transform.parent = DamagePos.transform;
		m_DamageFx.transform.localPosition = new Vector3 (0, 0, 0);
		m_DamageFx.transform.localScale = new Vector3 (1, 1, 1);

		m_DamageCount = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/DamageCounter"));
		m_DamageCount.transform.parent = DamagePos.transform;
		m_DamageCount.transform.localPosition = new Vector3 (0, 0, 0);
		m_DamageCount.transform.localScale = new Vector3 (1, 1, 1);

		UILabel Damage = m_DamageCount.GetComponentInChildren<UILabel> ();
		Damage.text = MyInfo.Instance.GetDamageSrt (MyInfo.Instance.GetCharMgr().fCharAtk);

		Destroy (m_DamageFx, 0.5f);
		Destroy (m_DamageCount, 0.5f);

		m_fMonHP = m_fMonHP - MyInfo.Instance.GetCharMgr().fCharAtk;
		SetMonHP ();

		// Damage from skills can also leave HP at zero or below; the monster is replaced when the
		// next basic hit runs this check.
		if (m_fMonHP <= 0)
			NextMon ();

		MyInfo.Instance.UpdateSound ();
	}

	/// <summary>
	/// Spawns a ball in lane nStartPos into slot m_nDropCnt. A gem or rotten ball comes from its
	/// own prefab and is destroyed after 10 seconds; a normal ball is a child of "Balls" in the
	/// round's colour with a CollisionCheck added. nMakeSkill then picks the tap handler: 0 rotten,
	/// 1 gem, 2..4 rune 1..3.
	/// </summary>
	void AddDropBall(int nStartPos, bool IsMakeGem, bool IsMakeBadBall)
	{
		GameObject BallObj = GameObject.Find ("Balls");

		int nMakeSkill = 0;

		if (IsMakeGem) {
			m_DropBall[m_nDropCnt] = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Ball-Gem-Pos"));

			Destroy (m_DropBall [m_nDropCnt], 10.0f);

			nMakeSkill = 1; //MS Count
		} 
		else if (IsMakeBadBall) {
			m_DropBall[m_nDropCnt] = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Ball-Rotten-Pos"));
			Destroy (m_DropBall [m_nDropCnt], 10.0f);
			nMakeSkill = 0;
		} 
		else {
			m_DropBall[m_nDropCnt] = NGUITools.AddChild(BallObj, m_ButtonPref[m_nColor]);
			// Integer range 2..4, so each normal ball is one of the three rune types.
			nMakeSkill = Random.Range (2, 5);

			m_DropBall[m_nDropCnt].AddComponent<CollisionCheck>();
		}

		// The slot index becomes the name, which the tap handlers parse with int.Parse to find the
		// ball and its mark.
		m_DropBall[m_nDropCnt].name = m_nDropCnt.ToString();

		TweenTransform Trans = m_DropBall[m_nDropCnt].GetComponent<TweenTransform>(); 
		Trans.from = m_ButtonStartPos[nStartPos].transform;

		string strPos = string.Format ("End-{0:D2}", nStartPos + 1);
		GameObject ObjPos = GameObject.Find (strPos);

		Trans.to = ObjPos.transform;
		
		// The lane's rolled duration is the ball's travel time from its start anchor to "End-0n".
		Trans.duration = m_fMaxRigidDrag[nStartPos];

		int nAddPoint = 0;
		bool IsFast = false;

		// A ball with travel time under 5 seconds counts as fast and carries a bonus skill value
		// from GetAddSkillPoint, used by the OnRunePressNFast handlers.
		if (m_fMaxRigidDrag [nStartPos] < 5.0f) {
			IsFast = true;
			nAddPoint = MyInfo.Instance.GetAddSkillPoint ();
		}

		UIButtonMessage Message = m_DropBall[m_nDropCnt].AddComponent<UIButtonMessage>();
		Message.target = gameObject;
		// Fires on press rather than release, so a tap counts as soon as it touches the ball.
		Message.trigger = UIButtonMessage.Trigger.OnPress;

		if (nMakeSkill == 0) {
			Message.functionName = "OnRunePressFail";
		}
		else if (nMakeSkill == 1) {
			Message.functionName = "OnRunePressGem";
			
			UILabel[] Labels = m_DropBall[m_nDropCnt].GetComponentsInChildren<UILabel> ();
			for (int i = 0; i < Labels.Length; i++) {
				if (Labels [i].name.CompareTo (string.Format ("Label (GemQty)")) == 0) {
					int nGemCount = MyInfo.Instance.GetStageMgr().nMSCount;
					// Gem count shown on the ball equals what OnRunePressGem pays, e.g. level 3
					// with nMSCount 2 shows 6.
					Labels[i].text = (m_nMonLv * nGemCount).ToString();
					break;
				}
			}
		}
		else if (nMakeSkill == 2) {
			if (IsFast)
				Message.functionName = "OnRunePress1Fast";
			else
				Message.functionName = "OnRunePress1";
			
			MarkObj[m_nDropCnt] = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Ball-Mark-1"));
		} else if (nMakeSkill == 3) {
			if (IsFast)
				Message.functionName = "OnRunePress2Fast";
			else 
				Message.functionName = "OnRunePress2";
			
			MarkObj[m_nDropCnt] = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Ball-Mark-2"));
		} else {
			if (IsFast)
				Message.functionName = "OnRunePress3Fast";
			else
				Message.functionName = "OnRunePress3";
			
			MarkObj[m_nDropCnt] = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Ball-Mark-3"));
		}

		if (null != MarkObj[m_nDropCnt]) {
			MarkObj [m_nDropCnt].transform.parent = m_DropBall [m_nDropCnt].transform;
			MarkObj [m_nDropCnt].transform.localPosition = new Vector3 (0, 0, 0);
			MarkObj [m_nDropCnt].transform.localScale = new Vector3 (1, 1, 1);

			// With a bonus, the "SkillPoint" label shows it and every other label on the mark
			// shows "x".
			if (0 != nAddPoint) {
				UILabel[] Labels = MarkObj[m_nDropCnt].GetComponentsInChildren<UILabel> ();
				for (int i = 0; i < Labels.Length; i++) {
					if (Labels [i].name.CompareTo (string.Format ("SkillPoint")) == 0) {
						Labels[i].text = nAddPoint.ToString();
					}
					else
					{
						Labels[i].text = "x";
					}
				}
			}
		}

		Transform BallTrans = m_DropBall[m_nDropCnt].transform;
		if (null != m_DropBall[m_nDropCnt]) {
			// Places the ball on its start anchor before the tween moves it.
			BallTrans.localPosition = new Vector3(m_ButtonStartPos [nStartPos].transform.localPosition.x, m_ButtonStartPos [nStartPos].transform.localPosition.y);
		}
		
		// The slot counter wraps at 100, so slots are reused in order.
		m_nDropCnt++;
		if (m_nDropCnt >= 100)
			m_nDropCnt = 0;
	}

	/// <summary>
	/// Makes a tapped ball inert: spawns a destroy particle on it and turns off its collider and
	/// sprite while it waits for its delayed Destroy.
	/// </summary>
	void DisableDropBall(int nIdx)
	{
		if (null == m_DropBall [nIdx])
			return;

		UISprite Btn1 = m_DropBall [nIdx].GetComponentInChildren<UISprite> ();
		if (null != Btn1) {
			// The sprite name's text before the first '-' selects the particle: "Magic" for gems,
			// "Rotten" for rotten balls, otherwise a colour index from GetCheckColor.
			string[] result = Btn1.spriteName.Split (new char[] { '-' });
			string StrColor = result [0];
			int nCheck = GetCheckColor (StrColor);

			if (StrColor.CompareTo (string.Format ("Magic")) == 0) {
				m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Gem)"));
			} else if (StrColor.CompareTo (string.Format ("Rotten")) == 0) {
				m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Rotten)"));
			} else {
				// Indices 0..2 pick blue, green and red; index 3 and an unmatched key (-1) both
				// pick yellow.
				if (nCheck == 0)
					m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Blue)"));
				else if (nCheck == 1)
					m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Green)"));
				else if (nCheck == 2)
					m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Red)"));
				else 
					m_BallDestroy = (GameObject)Instantiate (Resources.Load ("Prefabs/Ball/Destroy Particle (Yellow)"));
			}
			
			m_BallDestroy.transform.parent = m_DropBall [nIdx].transform;
			m_BallDestroy.transform.localPosition = new Vector3 (0, 0, 0);
			m_BallDestroy.transform.localScale = new Vector3 (1, 1, 1);
		}
		BoxCollider Coll = m_DropBall [nIdx].GetComponent<BoxCollider> ();
		Coll.enabled = false;

		UISprite Sprite = m_DropBall [nIdx].GetComponent<UISprite> ();
		Sprite.enabled = false;
	}

	/// <summary>
	/// Tapping a rotten ball plays the reset animation and empties all three skill gauges; the
	/// false argument only redraws each bar.
	/// </summary>
	void OnRunePressFail(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		Animator Anim = m_GameTimeObj.GetComponentInChildren<Animator>();
		Anim.SetTrigger("SkillReset");

		SoundEffect.Instance.PlaySoundRandomVolume(SoundEffect.FailBall, 1.0f);

		int indexNumber = int.Parse (_obj.name);
		DisableDropBall(indexNumber);

		// The ball stays for one second so its destroy particle can play.
		Destroy(_obj, 1.0f);

		m_fSkill1Cnt = 0;
		UpdateSkill1 (false, 0);

		m_fSkill2Cnt = 0;
		UpdateSkill2 (false, 0);

		m_fSkill3Cnt = 0;
		UpdateSkill3 (false, 0);
	}

	void OnRunePressGem(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SoundEffect.Instance.PlaySoundRandomVolume(SoundEffect.Gem, 1.0f);
		
		int indexNumber = int.Parse (_obj.name);
		DisableDropBall(indexNumber);
		
		Destroy(_obj, 1.0f);

		int nGemCount = MyInfo.Instance.GetStageMgr().nMSCount;
		// Pays the level times nMSCount to the round total, the saved balance and the lifetime
		// total.
		m_nGemCnt += (m_nMonLv * nGemCount);
		MyInfo.Instance.SaveGem += (m_nMonLv * nGemCount);
		MyInfo.Instance.SaveGemCumulative += (m_nMonLv * nGemCount);

		// Hides the gem count on the tapped ball while it fades out.
		UILabel[] Labels = m_DropBall[indexNumber].GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < Labels.Length; i++) {
			Labels [i].enabled = false;
		}
	}

	/// <summary>
	/// Shared handling for a rune tap: sound, disable, destroy the ball after a second, remove its
	/// mark and take fAddtime off the clock.
	/// </summary>
	void SetRunePress(GameObject _obj)
	{
		SoundEffect.Instance.PlaySoundRandomVolume(SoundEffect.Ball, 1.0f);

		int indexNumber = int.Parse (_obj.name);
		DisableDropBall(indexNumber);
		
		Destroy(_obj, 1.0f);
		Destroy (MarkObj [indexNumber]);

		AddTime ();
	}

	void OnRunePress1Fast(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		// SetRunePress destroys the mark, but Unity defers destruction to the end of the frame, so
		// its labels can still be read below.
		SetRunePress (_obj);

		int indexNumber = int.Parse (_obj.name);
		UILabel[] Labels = MarkObj[indexNumber].GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < Labels.Length; i++) {
			if (Labels [i].name.CompareTo (string.Format ("SkillPoint")) == 0) {
				// The gauge gains the bonus value shown on the mark instead of the usual 1.
				UpdateSkill1 (true, int.Parse(Labels [i].text));
				break;
			}
		}
	}

	void OnRunePress2Fast(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SetRunePress (_obj);
		
		int indexNumber = int.Parse (_obj.name);
		UILabel[] Labels = MarkObj[indexNumber].GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < Labels.Length; i++) {
			if (Labels [i].name.CompareTo (string.Format ("SkillPoint")) == 0) {
				UpdateSkill2 (true, int.Parse(Labels [i].text));
				break;
			}
		}
	}

	void OnRunePress3Fast(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SetRunePress (_obj);

		int indexNumber = int.Parse (_obj.name);
		UILabel[] Labels = MarkObj[indexNumber].GetComponentsInChildren<UILabel> ();
		for (int i = 0; i < Labels.Length; i++) {
			if (Labels [i].name.CompareTo (string.Format ("SkillPoint")) == 0) {
				UpdateSkill3 (true, int.Parse(Labels [i].text));
				break;
			}
		}
	}

	void OnRunePress1(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SetRunePress (_obj);
		// A normal rune adds exactly 1 to its gauge.
		UpdateSkill1 (true, 0);
	}

	void OnRunePress2(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SetRunePress (_obj);
		UpdateSkill2 (true, 0);
	}

	void OnRunePress3(GameObject _obj)
	{
		if (Time.timeScale == 0)
			return;

		SetRunePress (_obj);
		UpdateSkill3 (true, 0);
	}

	/// <summary>
	/// Rewards a rune tap by winding the clock back; with m_fTime 3 and fAddtime 2 it becomes 1,
	/// but at 1.5 nothing changes, so the clock never goes negative.
	/// </summary>
	void AddTime()
	{
		float val = MyInfo.Instance.GetStageMgr().fAddtime;
		if (m_fTime >= val)
			m_fTime -= val;
	}
	
	void Update()
	{
		// Escape closes the top-most layer: upgrade popup, option panel, pause menu, running round
		// (opens pause), shop, and only on the bare menu outside a round does it call the SDK exit
		// dialog.
		if( Input.GetKeyUp( KeyCode.Escape) ) {
			if (null != m_CharUpgradePopup)
				OnUpClose ();
			else if (m_IsOption)
				OnCloseOption ();
			else if (null != m_PauseObj) 
				OnPauseResume();
			else if (m_IsUpdate) 
				OnPause();
			else if (null != m_ShopPopup) 
				OnShopClose();
			else if (!m_IsStageStart && null != m_StartPopup)
			{
				MiguSDKBilling.instance.ExitWithUI();
			}
		}

		// Key A forces the next monster while one exists.
		if (Input.GetKeyUp (KeyCode.A) && null != m_Mon)
			NextMon ();
		
		//Save Reset
		if (Input.GetKeyUp (KeyCode.B)) {
			MyInfo.Instance.SaveKillMon = 0;
			MyInfo.Instance.SaveGem = 0;
			MyInfo.Instance.SaveCharLv = 1;
			MyInfo.Instance.SaveCharAtk = 10;
			MyInfo.Instance.GetCharMgr().fCharAtk = 10;
			MyInfo.Instance.SaveKillMonLv = 1;
		}
		
		// Key C adds 10000 gems to the saved balance.
		if (Input.GetKeyUp (KeyCode.C)) {
			MyInfo.Instance.SaveGem += 10000;
		}

		// Game logic runs only while a round is active and not paused.
		if (m_IsUpdate && !(Time.timeScale == 0)) {
			if (m_ButtonStartPos != null) {
				for (int i = 0; i < 6; i++) {
					m_fMakeTime [i] += Time.deltaTime;
					// When a lane's interval is reached it spawns one ball: a gem if the gem timer
					// is due, else a rotten ball if those are on and due, else a normal ball. The
					// gem timer resets at once, so only one lane gets each gem.
					if (m_fMaxMakeBallTime [i] <= m_fMakeTime [i]) {
						m_fMakeTime [i] = 0;
						if (m_fGemTime >= MyInfo.Instance.GetStageMgr ().fMSDropTime) {
							m_fGemTime = 0;
							AddDropBall (i, true, false);
						} 
						else if (m_fMakeBadBallTime!=0 && m_fBadBallTime >= m_fMakeBadBallTime) {
							m_fBadBallTime = 0;
							AddDropBall (i, false, true);
						}
						else
							AddDropBall (i, false, false);

						// After a burst, normal timings come back once lane 5 spawns its next
						// ball, and m_fDelSpeed is cleared so this happens once per burst.
						if (i == 5 && m_fDelSpeed != 0) {
							SetDropBall (m_fLvDecTime, m_fLvDecSpeed, 0, 0);
							m_fDelSpeed = 0;
						}
					}
				}
			}

			m_fCheckDecTime += Time.deltaTime;
			// Every fDecSpdTurm seconds the per-frame drain grows by fDecSpdTime, until AddMob
			// resets it for the next monster.
			if (MyInfo.Instance.GetStageMgr().fDecSpdTurm <= m_fCheckDecTime) {
				m_fCheckDecTime = 0;
				float fDecTime = MyInfo.Instance.GetStageMgr().fDecSpdTime;
				m_fAddDecTime += fDecTime;
			}

			// Real time plus three drains; the drains are added once per frame, not scaled by
			// deltaTime, so their effect per second depends on the frame rate.
			m_fTime += Time.deltaTime + m_fAddMonTime + m_fAddMonLvTime + m_fAddDecTime;
			m_fGemTime += Time.deltaTime;

			if (m_fMakeBadBallTime != 0)
				m_fBadBallTime += Time.deltaTime;

			// The bar is updated before the end check, so it is drawn at zero or below on the
			// final frame.
			SetProgress (m_fPlayTime - m_fTime);
			
			if (m_fPlayTime <= m_fTime) {
				EndGame(true);
			}
			// Each time CollisionCheck's shared static flag is seen set, the clock advances by
			// fAddtime and the flag is cleared.
			if (CollisionCheck.m_IsFail) {
				CollisionCheck.m_IsFail = false;
				m_fTime += MyInfo.Instance.GetStageMgr().fAddtime;
			}
		}
	}

	/// <summary>
	/// Ends the round: shows the final kill count, silences the tick sound, destroys every ball,
	/// mark, monster and in-game popup, stops the attack and burst loops, and with IsEndPopup shows
	/// the result and lowers the music. All round fields then go back to their start values;
	/// m_fLvDecSpeed and m_fLvDecTime are left as they are because OnStageStart recomputes them.
	/// </summary>
	void EndGame(bool IsEndPopup)
	{
		// Called while m_nMonCnt still holds this round's kills, before the reset below.
		SetKillMonCnt (true);

		Animator Anim;

		GameObject MusicTickObj = GameObject.Find ("Sound TickTock");
		AudioSource Audio = MusicTickObj.GetComponent<AudioSource> ();
		Audio.enabled = false;

		for (int i = 0; i < m_DropBall.Length; i++) {
			if (null != m_DropBall [i])
				Destroy (m_DropBall [i]);
		}
		for (int i = 0; i < MarkObj.Length; i++) {
			if (null != MarkObj [i])
				Destroy (MarkObj [i]);
		}
		
		StopCoroutine("OnStartCharBasicAtack");
		StopCoroutine("OnStartSetDropBall1");
		StopCoroutine("OnStartSetDropBall2");

		Anim = m_MonInfoObj.GetComponentInChildren<Animator>();
		Anim.SetTrigger("Die");
		Destroy(m_MonInfoObj, 0.5f);
		
		//Mon---------------
		if (null != m_Mon)
			Destroy (m_Mon);

		//Character---------
		Destroy (m_CharBasicAttack);
		
		Destroy (m_GameTimeObj);
		Destroy (m_TopScoreObj);
		
		if (IsEndPopup) {
			// Must run before the counters below are reset, since the result popup reads the kills
			// and gems.
			AddEndPopup ();

			GameObject MusicObj = GameObject.Find ("Sound Bgm");
			UnityEngine.Animator Anim1 = MusicObj.GetComponent<UnityEngine.Animator> ();
			Anim1.SetTrigger ("Volume down");
		}

		m_nDropCnt = 0;
		m_nMonCnt = 0;
		m_nCheckMonCnt = 0;
		m_fTime = 0.0f;
		m_fGemTime = 0.0f;
		m_fBadBallTime = 0.0f;
		m_fMakeBadBallTime = 0.0f;
		m_IsUpdate = false;
		m_IsFast = false;
		m_IsOption = false;
		m_IsReplay = false;
		m_IsStageStart = false;

		m_fSkill1Cnt = 0f;
		m_fSkill2Cnt = 0f;
		m_fSkill3Cnt = 0f;

		m_fMonNameVal = 10.0f;
		// The next round starts at the level NextMon last saved.
		m_nMonLv = MyInfo.Instance.SaveKillMonLv;

		m_nGemCnt = 0;

		m_fAddMonTime = 0;
		m_fAddMonLvTime = 0;

		m_fAddDecTime = 0;
		m_fCheckDecTime = 0;

		m_fDelSpeed = 0;

		CollisionCheck.m_IsFail = false;
	}
		
	/// <summary>
	/// Returns the index 0..3 of the colour key that matches strColor, or -1 when none does.
	/// </summary>
	int GetCheckColor(string strColor)
	{
		int nCheck = -1;
		for (int i = 0; i < 4; i++) {
			if (strColor.CompareTo (string.Format (m_strColor [i])) == 0) {
				nCheck = i;
				break;
			}
		}
		return nCheck;
	}
	
	//Time---------------------------
	void SetProgress(float fTime)
	{
		GameObject ObjTimer = GameObject.Find ("Progress Bar (Time)");
		if (null != ObjTimer) {
			UISlider Bar = ObjTimer.GetComponent<UISlider> ();
			// Shows the remaining fraction: with m_fPlayTime 25 and m_fTime 20 the bar is at 0.2.
			Bar.value = fTime / m_fPlayTime;

			GameObject MusicTickObj = GameObject.Find ("Sound TickTock");
			AudioSource Audio = MusicTickObj.GetComponent<AudioSource> ();

			float fFast = MyInfo.Instance.GetStageMgr().fFastStartTime;
			// Crossing below fFastStartTime remaining turns on fast mode and the tick sound;
			// rising back above it (after a time refund) turns both off. Each change re-rolls the
			// lane timings once, so SetDropBall applies or drops the fast bonus.
			if (fTime < fFast) {
				if (!m_IsFast) {
					m_IsFast = true;

					Audio.enabled = true;
					SetDropBall (m_fLvDecTime, m_fLvDecSpeed, 0, 0);
				}
			}
			else {
				if (m_IsFast) {
					m_IsFast = false;
							
					Audio.enabled = false;
					SetDropBall (m_fLvDecTime, m_fLvDecSpeed, 0, 0);
				}
			}
		}
	}

	void SetMonHP()
	{
		GameObject ObjHpBar = GameObject.Find ("Progress Bar (MobHp)");
		if (null != ObjHpBar) {
			UISlider Bar = ObjHpBar.GetComponent<UISlider> ();
			// Ratio of current to maximum HP; damage beyond zero makes it negative.
			Bar.value = m_fMonHP / m_fMaxMonHP;
		}
	}

	/// <summary>
	/// Handles a kill: stops the running burst loop, plays the monster's death, pays gems, counts
	/// the kill, levels up every 35 kills, starts the next burst cycle, spawns the next monster,
	/// refunds clock time by monster type and sets the level's rotten-ball interval.
	/// </summary>
	void NextMon()
	{
		StopCoroutine("OnStartSetDropBall1");
		StopCoroutine("OnStartSetDropBall2");

		Animator AnimMob = m_Mon.GetComponent<Animator>();
		AnimMob.SetTrigger ("Die");

		if (null != m_Mon)
			Destroy (m_Mon, 1.0f);

		float fGemCount = 1.0f;
		// Gems are (1 + 0.1 * kills so far in the level) * level, rounded; the fourth kill at
		// level 2 pays round(1.3 * 2) = round(2.6) = 3.
		fGemCount += m_nCheckMonCnt * 0.1f;
		fGemCount = fGemCount * m_nMonLv;

		m_nGemCnt += Mathf.RoundToInt (fGemCount);
		MyInfo.Instance.SaveGem += Mathf.RoundToInt (fGemCount);
		MyInfo.Instance.SaveGemCumulative += Mathf.RoundToInt (fGemCount);

		GameObject MonsterObj = GameObject.Find ("Monster");
		GameObject GemCount = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/GemCnt"));
		GemCount.transform.parent = MonsterObj.transform;
		GemCount.transform.localPosition = new Vector3 (0, 0, 0);
		GemCount.transform.localScale = new Vector3 (1, 1, 1);
		UILabel GemQty = GemCount.GetComponentInChildren<UILabel> ();
		GemQty.text = Mathf.RoundToInt (fGemCount).ToString ();
		Destroy (GemCount, 2.0f);

		m_nMonCnt += 1;
		MyInfo.Instance.SaveKillMonCumulative += 1;
		m_nCheckMonCnt += 1;

		// Only updates the live top-score label and animation; the saved best is written at the
		// result or pause menu.
		if (MyInfo.Instance.SaveKillMon < m_nMonCnt) 
		{
			GameObject ObjScore = GameObject.Find ("Label (TopScore)");
			UILabel Score = ObjScore.GetComponent<UILabel> ();
			Score.text = m_nMonCnt.ToString ();

			Animator Anim = m_TopScoreObj.GetComponentInChildren<UnityEngine.Animator>();
			Anim.SetTrigger("UpdateTopScore");
		}

		// At 35 kills in a level the level rises, the speed reduction grows by one fSpeedDec step
		// and lane timings are re-rolled, with the time reduction also growing every tenth level.
		if (m_nCheckMonCnt >= 35) {
			m_nCheckMonCnt = 0;
			m_nMonLv++;

			MyInfo.Instance.SaveKillMonLv = m_nMonLv;

			float val = MyInfo.Instance.GetStageMgr().fSpeedDec;
			m_fLvDecSpeed = val * (m_nMonLv-1);
			SetDropBall(m_fLvDecTime, m_fLvDecSpeed, 0, 0);

			if (m_nMonLv%10 == 0) {
				float fTimeDec = MyInfo.Instance.GetStageMgr().fTimeDec;
				m_fLvDecTime = fTimeDec * (m_nMonLv/10);
				SetDropBall(m_fLvDecTime, m_fLvDecSpeed, 0, 0);
			}

			// The HP factor starts over at 10 for the first monster of the new level.
			m_fMonNameVal = 10.0f;

			float fTime = MyInfo.Instance.GetStageMgr().fDecSpdLV;
			m_fAddMonLvTime += fTime;
		}

		// This is read after the level-up's possible reset above, so the monster type table is indexed
		// 0..34 by kills within the level.
		int nType = MyInfo.Instance.GetMonMgr().m_nMonType[m_nCheckMonCnt];
		// Higher levels raise this, which lowers the cycle's upper bound here and raises the
		// maximum ball count in the burst coroutines.
		int nAddMaxDropBall = MyInfo.Instance.GetAddMaxDropBall (m_nMonLv);

		if (nType == 0) {
			float fMin = MyInfo.Instance.GetStageMgr().fMBFastCycMin;
			float fMax = MyInfo.Instance.GetStageMgr().fMBFastCycMax;

			float fRandom = Random.Range(fMin, fMax - nAddMaxDropBall);
			// Bursts repeat every random cycle plus lane 0's current spawn interval, counted from
			// this kill. The StopCoroutine calls at the top of NextMon end any previous cycle first.
			StartCoroutine("OnStartSetDropBall1", fRandom + m_fMaxMakeBallTime[0]);
		}
		else {
			float fMin = MyInfo.Instance.GetStageMgr().fBossFastCycMin;
			float fMax = MyInfo.Instance.GetStageMgr().fBossFastCycMax;
			
			float fRandom = Random.Range(fMin, fMax - nAddMaxDropBall) ;
			StartCoroutine("OnStartSetDropBall2", fRandom + m_fMaxMakeBallTime[0]);
		}

		AddMob(m_nCheckMonCnt);

		float fAddTime = 0.0f;

		if (nType == 0) {
			fAddTime = MyInfo.Instance.GetMonMgr ().m_fAddTime1;
		} else if (nType == 1) {
			fAddTime = MyInfo.Instance.GetMonMgr ().m_fAddTime2;
		} else {
			fAddTime = MyInfo.Instance.GetMonMgr ().m_fAddTime3;
		}

		// The refund is skipped when the clock is below it, so m_fTime never goes negative.
		if (m_fTime >= fAddTime)
			m_fTime -= fAddTime;

		// Rolled per kill from the level; zero leaves rotten balls off.
		m_fMakeBadBallTime = MyInfo.Instance.GetBadBallTime (m_nMonLv);

		SetKillMon ();
	}

	/// <summary>
	/// After each delay it draws a burst size between nMBFastCntMin and nMBFastCntMax +
	/// nAddMaxDropBall (the +1 makes the top inclusive), speeds that many lanes by fMBDropSpd and
	/// restarts itself with the same delay. m_fDelSpeed tells Update to restore normal timings
	/// after the next lane 5 spawn.
	/// </summary>
	IEnumerator OnStartSetDropBall1(float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		
		int nAddMaxDropBall = MyInfo.Instance.GetAddMaxDropBall (m_nMonLv);

		int _nMBFastCntMin = MyInfo.Instance.GetStageMgr().nMBFastCntMin; 
		int _nMBFastCntMax = MyInfo.Instance.GetStageMgr().nMBFastCntMax;
		int nRan = Random.Range (_nMBFastCntMin, _nMBFastCntMax + 1 + nAddMaxDropBall);

		float fAddDelSpeed = MyInfo.Instance.GetStageMgr().fMBDropSpd;
		m_fDelSpeed = fAddDelSpeed;

		SetDropBall (m_fLvDecTime, m_fLvDecSpeed, fAddDelSpeed, nRan);
		StartCoroutine("OnStartSetDropBall1", delayTime);
	}

	/// <summary>
	/// Same cycle as OnStartSetDropBall1 but with the boss counts and boss drop speed, started
	/// after killing a type 1 or 2 entry.
	/// </summary>
	IEnumerator OnStartSetDropBall2(float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		
		int nAddMaxDropBall = MyInfo.Instance.GetAddMaxDropBall (m_nMonLv);
		
		int _nBossFastCntMin = MyInfo.Instance.GetStageMgr().nBossFastCntMin; 
		int _nBossFastCntMax = MyInfo.Instance.GetStageMgr().nBossFastCntMax;
		int nRan = Random.Range (_nBossFastCntMin, _nBossFastCntMax  + 1 + nAddMaxDropBall);
		
		float fAddDelSpeed = MyInfo.Instance.GetStageMgr().fBossDropSpd;
		m_fDelSpeed = fAddDelSpeed;

		SetDropBall (m_fLvDecTime, m_fLvDecSpeed, fAddDelSpeed, nRan);
		StartCoroutine("OnStartSetDropBall2", delayTime);
	}

	void SetKillMon()
	{
		// Shows the new kill count, then plays the kill animation on "Killed Mob".
		SetKillMonCnt (true);
		
		GameObject KillMon = GameObject.Find ("Killed Mob");
		UnityEngine.Animator KillMonAnim = KillMon.GetComponentInChildren<UnityEngine.Animator> ();
		KillMonAnim.SetTrigger ("Killed Mob");
	}

	void SetKillMonCnt(bool IsShow)
	{
		GameObject Num = GameObject.Find ("Label (KilledMob)");
		UILabel NumLabel = Num.GetComponent<UILabel> ();
		
		// Hiding writes an empty string; replay and the start menu use it to clear the last
		// round's count.
		if (IsShow)
			NumLabel.text = m_nMonCnt.ToString ();
		else
			NumLabel.text = string.Empty;
	}

	/// <summary>
	/// Adds a bonus value (if nonzero) or 1 to gauge 1 when IsUpdate is set, then redraws it. A
	/// full gauge fires the skill effect, deals fCharAtk * nSkillOpt1 damage and empties to 0,
	/// discarding any surplus: gauge 10 with 9 plus a bonus 3 fires and resets to 0, not 2. Without
	/// the bar object no skill fires.
	/// </summary>
	void UpdateSkill1(bool IsUpdate, int nFast)
	{
		if (IsUpdate) {
			if (nFast != 0)
				m_fSkill1Cnt += nFast;
			else
				m_fSkill1Cnt += 1;
		}
		
		GameObject ObjGauge = GameObject.Find ("Progress (Skill)-1");
		if (null != ObjGauge) {
			UISlider Bar = ObjGauge.GetComponent<UISlider> ();
			Bar.value = m_fSkill1Cnt / MyInfo.Instance.GetCharMgr().nSkillGage1;

			if (m_fSkill1Cnt >= MyInfo.Instance.GetCharMgr().nSkillGage1)
			{
				SetSkillFx(1);

				int nSkill = MyInfo.Instance.GetCharMgr().nSkillOpt1;
				UpdateSkillDamage(nSkill);

				m_fSkill1Cnt = 0f;
				Bar.value = m_fSkill1Cnt / MyInfo.Instance.GetCharMgr().nSkillGage1;
			}
		}
	}

	/// <summary>
	/// Same as UpdateSkill1 for gauge 2, using nSkillGage2 and nSkillOpt2.
	/// </summary>
	void UpdateSkill2(bool IsUpdate, int nFast)
	{
		if (IsUpdate) {
			if (nFast != 0)
				m_fSkill2Cnt += nFast;
			else
				m_fSkill2Cnt += 1;
		}
		
		GameObject ObjGauge = GameObject.Find ("Progress (Skill)-2");
		if (null != ObjGauge) {
			UISlider Bar = ObjGauge.GetComponent<UISlider> ();
			Bar.value = m_fSkill2Cnt / MyInfo.Instance.GetCharMgr().nSkillGage2;


			if (m_fSkill2Cnt >= MyInfo.Instance.GetCharMgr().nSkillGage2)
			{
				SetSkillFx(2);

				int nSkill = MyInfo.Instance.GetCharMgr().nSkillOpt2;
				UpdateSkillDamage(nSkill);

				m_fSkill2Cnt = 0f;
				Bar.value = m_fSkill2Cnt / MyInfo.Instance.GetCharMgr().nSkillGage2;
			}
		}
	}

	/// <summary>
	/// Same as UpdateSkill1 for gauge 3, using nSkillGage3 and nSkillOpt3.
	/// </summary>
	void UpdateSkill3(bool IsUpdate, int nFast)
	{
		if (IsUpdate) {
			if (nFast != 0)
				m_fSkill3Cnt += nFast;
			else
				m_fSkill3Cnt += 1;
		}
		
		GameObject ObjGauge = GameObject.Find ("Progress (Skill)-3");
		if (null != ObjGauge) {
			UISlider Bar = ObjGauge.GetComponent<UISlider> ();
			Bar.value = m_fSkill3Cnt / MyInfo.Instance.GetCharMgr().nSkillGage3;

			if (m_fSkill3Cnt >= MyInfo.Instance.GetCharMgr().nSkillGage3)
			{
				SetSkillFx(3);

				int nSkill = MyInfo.Instance.GetCharMgr().nSkillOpt3;
				UpdateSkillDamage(nSkill);

				m_fSkill3Cnt = 0f;
				Bar.value = m_fSkill3Cnt / MyInfo.Instance.GetCharMgr().nSkillGage3;
			}
		}
	}

	/// <summary>
	/// Triggers "Skill-n Motion" on the character and places "Skill-n" at "Skill-n Location", e.g.
	/// nType 2 uses "Skill-2 Motion"; the effect is destroyed after 5 seconds.
	/// </summary>
	void SetSkillFx(int nType)
	{
		GameObject CharObj = GameObject.Find ("Witch");
		Animator AnimChar = CharObj.GetComponent<Animator> ();
		string strMotion = string.Format ("Skill-{0:N0} Motion", nType);
		AnimChar.SetTrigger (strMotion);

		string strPos = string.Format ("Skill-{0:N0} Location", nType);
		GameObject SkillPos = GameObject.Find (strPos);
		string strSkill = string.Format ("Prefabs/Fx/Skill-{0:N0}", nType);
		m_SkillObj = (GameObject)Instantiate (Resources.Load (strSkill));
		m_SkillObj.transform.parent = SkillPos.transform;
		m_SkillObj.transform.localPosition = new Vector3 (0, 0, 0);
		m_SkillObj.transform.localScale = new Vector3 (1, 1, 1);

		Destroy (m_SkillObj, 5.0f);
		MyInfo.Instance.UpdateSound ();
	}

	/// <summary>
	/// Skill damage is the current attack times nSkillType, e.g. attack 40 with type 3 takes 120
	/// HP. It does not replace the monster; OnEndBasicAttack does that when HP is at or below zero.
	/// </summary>
	void UpdateSkillDamage(int nSkillType)
	{
		float fCharAtk = MyInfo.Instance.GetCharMgr().fCharAtk;
		m_fMonHP = m_fMonHP - (fCharAtk * nSkillType);
		SetMonHP ();

		// Integer range 0..4 picks one of the five damage anchors for the number.
		int nRan = Random.Range (0, 5);
		string strPos = string.Format ("Damage-{0:N0}", nRan);
		GameObject DamagePos = GameObject.Find (strPos);
		m_DamageCount = (GameObject)Instantiate (Resources.Load ("Prefabs/Fx/DamageCounter (Skill)"));
		m_DamageCount.transform.parent = DamagePos.transform;
		m_DamageCount.transform.localPosition = new Vector3 (0, 0, 0);
		m_DamageCount.transform.localScale = new Vector3 (1, 1, 1);

		UILabel Damage = m_DamageCount.GetComponentInChildren<UILabel> ();
		Damage.text = MyInfo.Instance.GetDamageSrt (fCharAtk * nSkillType);

		Destroy (m_DamageCount, 0.5f);
	}
	//------------------------
}
