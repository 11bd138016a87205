/*
 * Shows the frame rate of the latest frame in a label near the screen's right edge.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	protected float LastFrameTime;
	protected float FPS;
	
	void Start()
	{   
	}
	
	
	void Update()
	{
		// A 0.02 s gap at timeScale 1 gives 50 FPS.
		FPS = (1.0f / (Time.timeSinceLevelLoad-LastFrameTime)) * Time.timeScale;
		LastFrameTime = Time.timeSinceLevelLoad;
	}
	
	void OnGUI(){
        GUI.Label(new Rect(Camera.main.pixelWidth - 300, 0, 100, 50), "FPS: " + ((int) FPS)); 
    }
}
