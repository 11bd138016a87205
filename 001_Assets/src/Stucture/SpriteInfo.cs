/*
 * Plain data for one sprite drawn by SpritePerfTest: screen rect, UV rect, texture and a phase
 * offset.
 */
using UnityEngine;

[System.Serializable]
public class SpriteInfo {
	public Rect Pos;
	public Rect UV;
	public Texture Tex;
	public float TimeRand;
}
