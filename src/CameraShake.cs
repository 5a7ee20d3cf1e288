using UnityEngine;

/// <summary>
/// Shakes the camera while the shared static `shake` timer is positive. Any script can start a
/// shake by setting `CameraShake.shake`.
/// </summary>
public class CameraShake : MonoBehaviour {

	public static float shake = 0;
	
	public Transform camTransform;
	
	// Amplitude of the shake. A larger value shakes the camera harder.
	public float shakeAmount = 2f;
	public float decreaseFactor = 2f;
	
	// The camera's resting local position, which the shake offsets and restores.
	Vector3 originalPos;
	
	void Awake(){
		if(camTransform == null){
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
		originalPos = camTransform.localPosition;
	}
	
	void Update(){
		
		if (shake > 0)
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			// The timer drops by `decreaseFactor` each second. For example, shake = 1 with
			// decreaseFactor = 2 lasts 0.5 s.
			shake -= Time.deltaTime * decreaseFactor;
		}else{
			shake = 0f;
			camTransform.localPosition = originalPos;
		}
	}	
}
