using UnityEngine;

/// <summary>
/// Inspector-tuned monster data; it holds values only and has no logic.
/// </summary>
public class MonsterMgr : MonoBehaviour {

	public int m_nGrade;			//몬스터 등급

	//몬스터 구슬 변경
	public int[] m_nMonType;	
	public float[] m_fMonTypeVal;
	
	//몬스터 HP 조절
	public float[] m_fMonHpCon;
	
	//몬스터 LV 조절
	public int[] m_nLvCon;
	public float m_fLVcommon;

	//콤보 추가 시간
	public float m_fAddTime1;
	public float m_fAddTime2;
	public float m_fAddTime3;
}
