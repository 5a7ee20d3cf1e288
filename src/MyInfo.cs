/*
 * Keeps one persistent component that stores settings and progress in PlayerPrefs and holds the
 * game's level-based formulas. Instance finds a scene copy or creates one, and Awake keeps it
 * across scene loads. Sound settings are integers where 1 means muted, and UpdateSound applies
 * them to audio sources by name. Manager lookups find scene objects by name on each call, and
 * GetBadBallTime reads its drop times from the stage manager this way.
 */
using UnityEngine;

/*
몬스터 처치 횟수, 젬 얼마나 소모했는지, 캐릭터 레벨업 횟수 (필살기 사용 횟수)
최초 사용 횟수 : 진화 진행시 횟수 초기화
최종 사용 횟수 : 진화 적용 안됨 (최초 + 레벨업 횟수)
*/
public class MyInfo : MonoBehaviour {

	private static MyInfo m_Instance = null;
    public static MyInfo Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The first access searches the scene and creates a new object only if none
                // exists; the result is cached until quit.
                m_Instance = FindObjectOfType(typeof(MyInfo)) as MyInfo;
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("MyInfo").AddComponent<MyInfo>();
                }
            }
            return m_Instance;
        }
    }

	void Awake() 
	{ 
		DontDestroyOnLoad( this ); // 씬 바뀌어도 삭제 안되게~
	}
	
	void OnApplicationQuit() {
		// Clearing the cache makes any later Instance access search again.
		m_Instance = null;
	}
	
	public void SetCamera()
	{
		GameObject camObj = GameObject.Find("Camera");
		if(null != camObj)
		{
			Camera camSet = camObj.GetComponent<Camera>();
			if(null != camSet)
			{
				float ratio_w = 480.0f / Screen.width;
				float ratio_h = 800.0f / Screen.height;
				
				// Takes the larger of the two ratios against a 480x800 layout, e.g. 1080x1920
				// gives 0.444 and 0.417, so the size is 0.444.
				camSet.orthographicSize = ratio_w > ratio_h ? ratio_w : ratio_h;
			}
		}
	}
		
	//Sound
	public void UpdateSound()
	{
		AudioSource[] audios =  Resources.FindObjectsOfTypeAll(typeof(AudioSource)) as AudioSource[];
		
		//배경음 
		for(int i=0; i<audios.Length; i++)
		{
			// Only sources named Sound Bgm or Sound Env count as background and follow IsBGSound.
			if(0 == audios[i].name.CompareTo("Sound Bgm"))
				audios[i].mute = (IsBGSound == 1) ? true : false;
			
			if(0 == audios[i].name.CompareTo("Sound Env"))
				audios[i].mute = (IsBGSound == 1) ? true : false;
		}
		//이펙트 사운드
		AudioSource[] audiosSE =  Resources.FindObjectsOfTypeAll(typeof(AudioSource)) as AudioSource[];
		for(int i=0; i<audiosSE.Length; i++)
		{
			// Every other source counts as an effect and follows IsEffSound.
			if(0 != audiosSE[i].name.CompareTo("Sound Bgm") &&
				0 != audiosSE[i].name.CompareTo("Sound Env"))
				audiosSE[i].mute = (IsEffSound == 1) ? true : false;	
		}
		
		// NGUI's shared volume is silenced along with the effects.
		NGUITools.soundVolume = (IsEffSound == 1) ? 0 : 1;
	}
	
	public MonsterMgr GetMonMgr()
	{
		// Each call searches the scene by object name rather than caching.
		GameObject monMgrObj = GameObject.Find ("MonsterMgr");
		return monMgrObj.GetComponent<MonsterMgr>();
	}
	
	public CharMgr GetCharMgr()
	{
		GameObject charMgrObj = GameObject.Find ("CharMgr");
		return charMgrObj.GetComponent<CharMgr>();
	}
	
	public StageMgr GetStageMgr()
	{
		GameObject stageMgrObj = GameObject.Find ("StageMgr");
		return stageMgrObj.GetComponent<StageMgr>();
	}
	
	public MiSDKProcessor GetMiSDKMgr()
	{
		GameObject misdkMgrObj = GameObject.Find ("MiSDKProcess");
		return misdkMgrObj.GetComponent<MiSDKProcessor>();
	}
	
	
	//저장 관련 Sound
	public int IsBGSound
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts with sound on.
		get   { return PlayerPrefs.GetInt("BGSound"); }
		set	  { PlayerPrefs.SetInt("BGSound", value);}
	}
	
	public int IsEffSound
	{
		get   { return PlayerPrefs.GetInt("EffSound"); }
		set   { PlayerPrefs.SetInt("EffSound", value);}
	}
	
	// 몬스터 처치 수 및 젬 갯수 저장 (스테이지 끝나면 초기화 됨)
	public int SaveKillMon
	{
		get   { return PlayerPrefs.GetInt("SaveKillMon"); }
		set	  { PlayerPrefs.SetInt("SaveKillMon", value);}
	}
	//누적 몬스터 처치 수
	public int SaveKillMonCumulative
	{
		get   { return PlayerPrefs.GetInt("SaveKillMonCumulative"); }
		set	  { PlayerPrefs.SetInt("SaveKillMonCumulative", value);}
	}
	public int SaveGem
	{
		get   { return PlayerPrefs.GetInt("SaveGem"); }
		set	  { PlayerPrefs.SetInt("SaveGem", value);}
	}
	//누적 젬 갯수
	public int SaveGemCumulative
	{
		get   { return PlayerPrefs.GetInt("SaveGemCumulative"); }
		set	  { PlayerPrefs.SetInt("SaveGemCumulative", value);}
	}
	//캐릭터 레벨만 저장 (스테이지 처음으로 돌아가면 초기화 됨)
	//필살기 사용 횟수
	public int SaveCharLv
	{
		get   { return PlayerPrefs.GetInt("SaveCharLv"); }
		set	  { PlayerPrefs.SetInt("SaveCharLv", value);}
	}

	//캐릭터 공격력
	public int SaveCharAtk
	{
		get   { return PlayerPrefs.GetInt("SaveCharAtk"); }
		set	  { PlayerPrefs.SetInt("SaveCharAtk", value);}
	}

	//스테이지 시작 시 몬스터 랜덤 조우 레벨
	public int SaveKillMonLv
	{
		get   { return PlayerPrefs.GetInt("SaveKillMonLv"); }
		set	  { PlayerPrefs.SetInt("SaveKillMonLv", value);}
	}
	
	public int SaveLanguage
	{
		get   { return PlayerPrefs.GetInt("SaveLanguage"); }
		set	  { PlayerPrefs.SetInt("SaveLanguage", value);}
	}
	
	//스테이지 시작 시 몬스터 등장 레벨
	public int GetBadBallTime(int nLv)
	{
		int nBadBallTime = 0;
		
		// Random.Range with ints excludes the upper bound, giving 0 to 99, so a threshold of 40 is
		// a 40 percent chance.
		int nRandom= Random.Range(0,100);
	
		//몹 종류별 하나씩 나오다가, 확률에 의해 랜덤 3과 4되고, 나중에 증가 레벨별 5개 4 1개
		int nFirstStageDropTime = GetStageMgr().nBadBallDropTime1[0];
		int nSecondStageDropTime = GetStageMgr().nBadBallDropTime2[0];
		
		int nThirdStageDropTime = GetStageMgr().nBadBallDropTime1[1];
		int nFourthStageDropTime = GetStageMgr().nBadBallDropTime2[1];
		
		// The short tables count up to the base time in steps of one, and the large tables count
		// down from it to five below.
		int [] aDec1 = {nFirstStageDropTime-3, nFirstStageDropTime-2, nFirstStageDropTime-1, nFirstStageDropTime};
		int [] aDec2 = {nSecondStageDropTime-3, nSecondStageDropTime-2, nSecondStageDropTime-1, nSecondStageDropTime};
		
		int [] aLargeDec1 = {nThirdStageDropTime, nThirdStageDropTime-1, nThirdStageDropTime-2, nThirdStageDropTime-3, nThirdStageDropTime-4, nThirdStageDropTime-5};
		int [] aLargeDec2 = {nFourthStageDropTime, nFourthStageDropTime-1, nFourthStageDropTime-2, nFourthStageDropTime-3, nFourthStageDropTime-4, nFourthStageDropTime-5};
		
		//수 * 10 %는 1, 나머지는 2
		int [] aPer10 = {80, 60, 40, 20};
		//수*10%는 1, 나머지는 2
		int [] aPer = {90, 80, 70, 60, 50, 40, 30, 20, 10};

		// Levels 2 to 5 index by 5 - nLv; at level 3 the index is 2, so 40 percent give the first
		// base minus 1 and the rest give the second base minus 1.
		if(2 <= nLv && 5 >= nLv)	//2~5
		{
			if(nRandom < aPer10[5-nLv])
			{
				nBadBallTime = aDec1[5-nLv];
			}
			else
			{
				nBadBallTime = aDec2[5-nLv];
			}
		}
		else if(6 <= nLv && 14 >= nLv)	//6~14
		{
			// Levels 6 to 14 use aPer[14 - nLv], so the chance of the first table rises from 10
			// percent at level 6 to 90 percent at level 14; each later band of nine levels repeats
			// this with the next, lower table entry.
			if(nRandom< aPer[14-nLv])
			{
				nBadBallTime = aLargeDec1[0];
			}
			else
			{
				nBadBallTime = aLargeDec2[0];
			}
		}
		else if(15 <= nLv && 23 >= nLv)	//15~23
		{
			if(nRandom < aPer[23-nLv])
			{
				nBadBallTime = aLargeDec1[1];
			}
			else
			{
				nBadBallTime = aLargeDec2[1];
			}
		}
		else if(24 <= nLv && 32 >= nLv)	//24~32
		{
			if(nRandom < aPer[32-nLv])
			{
				nBadBallTime = aLargeDec1[2];
			}
			else
			{
				nBadBallTime = aLargeDec2[2];
			}
		}
		else if(33 <= nLv && 41 >= nLv)	//33~41
		{
			if(nRandom < aPer[41-nLv])
			{
				nBadBallTime = aLargeDec1[3];
			}
			else
			{
				nBadBallTime = aLargeDec2[3];
			}
		}
		else if(42 <= nLv && 50 >= nLv)	//42~50
		{
			if(nRandom < aPer[50-nLv])
			{
				nBadBallTime = aLargeDec1[4];
			}
			else
			{
				nBadBallTime = aLargeDec2[4];
			}
		}
		else if(51 <= nLv && 59 >= nLv)	//51~59
		{
			if(nRandom < aPer[59-nLv])
			{
				nBadBallTime = aLargeDec1[5];
			}
			else
			{
				nBadBallTime = aLargeDec2[5];
			}
		}
		else if(60 <= nLv)
		{
			// From level 60 on no roll is used and the result is always five below the first large
			// base; levels below 2 leave 0.
			nBadBallTime = aLargeDec1[5];
		}
		
		return nBadBallTime;
	}

	public int GetUpDamage(int _nLv)
	{
		int nUpDmg = 0;
		// Damage step by level band, e.g. level 100 gives 10; levels outside 2 to 1006 give 0.
		if(2 <= _nLv && 46 >= _nLv)			//2~46
			nUpDmg = 2;
		else if(47 <= _nLv && 136 >= _nLv) 	//47~136
			nUpDmg = 10;
		else if(137 <= _nLv && 226 >= _nLv)	//137~226
			nUpDmg = 100;
		else if(227 <= _nLv && 316 >= _nLv)	//227~316
			nUpDmg = 1000;
		else if(317 <= _nLv && 406 >= _nLv)	//317~406
			nUpDmg = 10000;
		else if(407 <= _nLv && 506 >= _nLv)	//407~506
			nUpDmg = 20000;
		else if(507 <= _nLv && 606 >= _nLv)	//507~606
			nUpDmg = 40000;
		else if(607 <= _nLv && 706 >= _nLv)	//607~706
			nUpDmg = 60000;
		else if(707 <= _nLv && 806 >= _nLv)	//707~806
			nUpDmg = 80000;
		else if(807 <= _nLv && 906 >= _nLv)	//807~906
			nUpDmg = 100000;
		else if(907 <= _nLv && 1006 >= _nLv)//907~1006
			nUpDmg = 120000;
		
		return nUpDmg;
	}

	public string GetDamageSrt(float fDamage)
	{
		string DmgStr = string.Empty;
		if(10000 > fDamage)
		{
			// Below 10000 the raw value is shown, which also covers zero and negatives.
			DmgStr = fDamage.ToString();
		}
		else if(10000 <= fDamage && 1000000 > fDamage)
		{
			float fScaled = fDamage / 1000;
			// Thousands keep the fraction, e.g. 12345 becomes 12.345K.
			DmgStr = fScaled.ToString() + "K";
		}
		else
		{
			float fScaled = fDamage / 10000;
			// Dividing by 10000 and truncating leaves hundredths of a million, which NumberProc
			// turns into two decimals, e.g. 12345678 becomes 1234 and then 12.34M.
			DmgStr = NumberProc((int)fScaled) + "M";
		}
		
		return DmgStr;
	}
	
	/// <summary>
	/// Puts a dot before the last two digits. For example, 12345 → "123.45" and 1234 → "12.34".
	/// Two digits or fewer are returned unchanged.
	/// </summary>
	string NumberProc(int num)
	{
		string src = num.ToString();
		
		int iSrcLen = src.Length;
		
		if(2 < iSrcLen)
			return src.Insert(iSrcLen - 2, ".");
		
		return src;
	}
	
	public int GetAddMaxDropBall(int _nLv)
	{
		int nMaxDropBall = 0;
		// Levels 1 to 10 add none; any level above 50, and also any below 1, falls to the last
		// case and adds 3.
		if(1 <= _nLv && 10 >= _nLv)
			nMaxDropBall = 0;
		else if(11 <= _nLv && 30 >= _nLv)
			nMaxDropBall = 1;
		else if(31 <= _nLv && 50 >= _nLv)
			nMaxDropBall = 2;
		else
			nMaxDropBall = 3;
		
		return nMaxDropBall;
	}
	
	//콤보 구슬 제거 시 레벨업 확률
	public int GetAddSkillPoint()
	{
		// The int overload yields 0 to 100, 101 outcomes; bands of 30, 25, 15, 10, 8, 6 and 4 give
		// 2 to 8 points, and the else takes 0, 99 and 100 for 9 points.
		int nRandomGage = Random.Range(0, 101);
		
		int nAddSkillPoint=0;
		
		//1~30 확률 
		if(1 <= nRandomGage && 30 >= nRandomGage)	//30
		{
			nAddSkillPoint = 2;
		}
		else if(30 < nRandomGage && 55 >= nRandomGage)	//25
		{
			nAddSkillPoint = 3;
		}
		else if(55 < nRandomGage && 70 >= nRandomGage)	//15
		{
			nAddSkillPoint = 4;
		}
		else if(70 < nRandomGage && 80 >= nRandomGage)	//10
		{
			nAddSkillPoint = 5;
		}
		else if(80 < nRandomGage && 88 >= nRandomGage)	//8
		{
			nAddSkillPoint = 6;
		}
		else if(88 < nRandomGage && 94 >= nRandomGage)	//6
		{
			nAddSkillPoint = 7;
		}
		else if(94 < nRandomGage && 98 >= nRandomGage)	//4
		{
			nAddSkillPoint = 8;
		}
		else	//2
		{
			nAddSkillPoint = 9;
		}
		
		return nAddSkillPoint;
	}
}
