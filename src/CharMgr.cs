/*
 * Plain data component for character attack and three skill gauge and option values.
 */
using UnityEngine;
public class CharMgr : MonoBehaviour {

	public float fCharAtk;

	public int nSkillGage1;
	public int nSkillGage2;
	public int nSkillGage3;

	public int nSkillOpt1;
	public int nSkillOpt2;
	public int nSkillOpt3;
}
