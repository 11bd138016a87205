/*
 * Adds one sprite per frame while the mouse button is held or the screen is touched. It draws
 * every sprite with immediate-mode GUI, each circling its random position, under a label giving
 * the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpritePerfTest : MonoBehaviour {

	[SerializeField] 
	protected Texture mTexture;
	protected List<SpriteInfo> mSprites;

	void Start () {
		if(mSprites == null)
			mSprites = new List<SpriteInfo>();
	}
	void Update () {
		
		// Needs a Camera on the same GameObject, whose pixel rect sets where sprites appear and
		// how big they are.
		Camera camera = GetComponent<Camera>();
		
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.touchCount > 0){
			float rand1 = Random.value;
			float rand2 = Random.value;
			
			Rect pixelRect = camera.pixelRect;
			
			SpriteInfo info = new SpriteInfo();
			// Each sprite is 5% of the camera's width and height. TimeRand lies between -20 and 20
			// and offsets the phase of its motion.
			info.Pos = new Rect(rand1 * pixelRect.width, rand2 * pixelRect.height, .05f * pixelRect.width, .05f * pixelRect.height);
			info.UV = new Rect(0, 0, 1, 1);
			info.Tex = mTexture;
			info.TimeRand = (rand1 - rand2) * 20;
			
			mSprites.Add(info);
		}
		
	}

	void OnGUI () {
		
		if(!mTexture){
			Debug.LogError("Assign a Texture in the inspector.");
			return;
		}
		
		GUI.Label(new Rect(0,0,100,30), "SPRITES: " + mSprites.Count);
		
		for(int i=0; i<mSprites.Count; i++){
			
			Rect rect = new Rect(mSprites[i].Pos);
			
			// Sin and cos of the same time move each sprite on a circle of radius 20 pixels around
			// its stored position.
			rect.x += Mathf.Sin(Time.timeSinceLevelLoad + mSprites[i].TimeRand) * 20;
			rect.y += Mathf.Cos(Time.timeSinceLevelLoad + mSprites[i].TimeRand) * 20;
			
			GUI.DrawTextureWithTexCoords(rect, mSprites[i].Tex, mSprites[i].UV);
			
		}
		
		
	}
}
