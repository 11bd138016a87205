/*
 * Shakes the main camera while shake counts down in seconds, undoing last frame's random offset
 * before applying a new one.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {


	public float shake = 0f;
	
	public float shakeAmount = 0.7f;
	
	public float decreaseFactor = 1.0f;

	Vector3 _ShakeDelta = Vector3.zero;
	
	void Update()
	{
		Camera.main.transform.localPosition -= _ShakeDelta;

		if (shake > 0)
		{
			_ShakeDelta = Random.insideUnitSphere * shakeAmount;
			Camera.main.transform.localPosition += _ShakeDelta;		
			shake -= Time.deltaTime;
		}
		else
		{
			_ShakeDelta = Vector3.zero;
		}
	}
}
