using UnityEngine;

/*
최초 드롭 구슬 지연 시간 + 개수
*/

/// <summary>
/// Inspector-tuned stage data; it holds values only and has no logic.
/// </summary>
public class StageMgr : MonoBehaviour {
	
	public float fMinMakeTime;		//최소 드롭 시간
	public float fMinMakeTimeLim;		//최소 드롭 시간 제한
	
	public float fMaxMakeTime;		//최대 드롭 시간
	public float fMaxMakeTimeLim;		//최대 드롭 시간 제한
	
	public float fTimeDec;		// 10초에 한번씩 드롭 시간 감소
	
	public float fMinDropSpeed;	//최소 드롭 속도
	public float fMinDropSpeedLim;	//최소 드롭 속도 제한
	
	public float fMaxDropSpeed;	//최대 드롭 속도
	public float fMaxDropSpeedLim;	//최대 드롭 속도 제한
	
	public float fSpeedDec;	// 10초에 한번씩 드롭 속도 감소
	
	//몬스터 드롭 구슬 시간과 몬스터 수 변경
	public int[] nBadBallDropTime1;
	public int[] nBadBallDropTime2;	
	
	//구슬 제거시 체력 회복
	public float fPerAddHP;
	
	//콤보시 추가 시간
	public float fAddtime;
	
	//몬스터 구슬 드랍률
	public float fMSDropTime;
	public int nMSCount;

	//몹에 의해 빨라지는 속도 적용 시간
	public float fDecSpdLV;
	public float fDecSpdMB;
	public float fDecSpdBoss;
	public float fDecSpdTurm;
	public float fDecSpdTime;
	
	////Middle 빨라지는 공식
	public int nMBFastCntMin;
	public int nMBFastCntMax;
	
	public float fMBFastCycMin;
	public float fMBFastCycMax;
	public float fMBDropSpd;
	
	
	////Boss 빨라지는 공식
	public int nBossFastCntMin;
	public int nBossFastCntMax;
	
	public float fBossFastCycMin;
	public float fBossFastCycMax;
	public float fBossDropSpd;

	public float fFastAddSpeed;
	public float fFastStartTime;
}
