/*
 * Ends the round when this object enters a trigger: it destroys itself, shows a short fail effect
 * at the nearest of six named markers, and raises a static flag.
 */
using UnityEngine;

/*
구슬이 떨어질때 게임 실패
*/

public class CollisionCheck : MonoBehaviour {

	/// <summary>
	/// Static, so one flag covers every instance; Start resets it and any collision sets it.
	/// </summary>
	public static bool m_IsFail = false;
	
	GameObject m_FailObj;
	GameObject[] m_startObj;
	
	void Start () {
		m_startObj = new GameObject[6];
		
		for(int i=0; i<m_startObj.Length; i++)
		{
			// D2 pads the number, giving Fin-01 through Fin-06.
			string strName = string.Format("Fin-{0:D2}",i+1);
			m_startObj[i] = GameObject.Find(strName);
		}
		m_IsFail = false;
	}
	void OnDestroy()
	{
		if(null != m_FailObj)
		{
			m_FailObj = null;
		}
		if(m_startObj != null)
		{
			for(int i=0; i<m_startObj.Length; i++)
				m_startObj[i] = null;
		}
	}
	
	void OnTriggerEnter(Collider other) 
	{
		// Collisions while the game is paused are ignored.
		if(0 == Time.timeScale)
			return;
		
		Destroy(this.gameObject);		
		// Destroy takes effect at frame end, so the position is still readable below; x bands pick
		// the marker, e.g. x = -35 gives 2 and any x outside the bands gives 5.
		int objNum = 0;
		
		//occur Effcet
		if(-190 < this.gameObject.transform.localPosition.x &&    -180 > this.gameObject.transform.localPosition.x)
			objNum = 0;
		else if(-120 < this.gameObject.transform.localPosition.x &&    -110 > this.gameObject.transform.localPosition.x)
			objNum = 1;
		else if(-40 < this.gameObject.transform.localPosition.x &&    -30 > this.gameObject.transform.localPosition.x)
			objNum = 2;
		else if(30 < this.gameObject.transform.localPosition.x &&    40 > this.gameObject.transform.localPosition.x)
			objNum = 3;
		else if(110 < this.gameObject.transform.localPosition.x &&    120 > this.gameObject.transform.localPosition.x)
			objNum = 4;
		else
			objNum = 5;
		
		m_FailObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Ball/Fx-Fail")); 
		m_FailObj.transform.parent = m_startObj[objNum].transform;
		
		m_FailObj.transform.localPosition = new Vector3(0, 0, 0);      
		m_FailObj.transform.localScale = new Vector3(1, 1, 1);
			
		Destroy(m_FailObj, 1);
		m_IsFail = true;
	}
}
