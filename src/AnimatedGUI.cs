/*
 * Cuts a sprite sheet into separate frame textures at Start and shows one on its guiTexture
 * over time. Start sizes the pixel inset from the screen width relative to BaseWidth and can shift
 * it past the top or right edge. It then slices the tiles, top row first and left to right, and
 * selects the first frame. While IsPlaying, each Update advances a clock and picks the frame for
 * elapsed time times FramesPerSecond, restarting the clock at the end when Repeating. Reset stops
 * playback and rewinds the clock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ RequireComponent(typeof(GUITexture)) ]
public class AnimatedGUI : MonoBehaviour {

	// ANIMATION //
	public List<Texture2D> frames = new List<Texture2D>();
	public Texture2D SpriteSheet;		// Contains all sprites.
	public int Columns;				// How many columns and rows in 
	public int Rows;				//  spritesheet? Used for splitting.
	public int NumOfFrames;			// How many frames are in SpriteSheet.
	public bool TopEdge;				// Off-screen positioning.
	public bool RightEdge;
	
	public bool IsPlaying;				// True when playing animation.
	public bool Repeating;				// True for looping animation.
	public float FramesPerSecond;		// How many frames should play per second.
	private float currentTime;

	// SPRITESHEET DATA //
	int tileWidth;					// A tile's width.
	int tileHeight;					// A tile's height.
	Texture2D currentTexture;		// The current sprite to display
	
	// This is based off of a screen width of 2048 pixels.
	public int BaseWidth = 2048;

	// Use this for initialization
	public void Start () {
		// Get the width and height of a tile based on the total
		// sprite texture's width/height.
		tileWidth = SpriteSheet.width/Columns;
		tileHeight = SpriteSheet.height/Rows;

		// Determine the scale factor based on the current screen width.
		float scale = (float)Screen.width/BaseWidth;

		// Create a new rectangle, then pass that into GUITexture's pixelInset.
		Rect rect = new Rect();
		rect.width = (tileWidth*scale);
		// The height keeps the tile's aspect ratio: a 256 by 128 tile at scale 0.5 becomes 128 by
		// 64.
		rect.height = tileHeight*(rect.width/tileWidth);
		// A negative offset equal to the size places the rect wholly below or left of the object's
		// anchor.
		if (TopEdge) { rect.y = rect.height*-1; }
		if (RightEdge) { rect.x = rect.width*-1; }
		guiTexture.pixelInset = rect;

		// sprite texture and dimensions
		currentTexture = new Texture2D(tileWidth, tileHeight);
		guiTexture.texture = currentTexture;

		// Split the large spritesheet into smaller sprites based on the number of
		// columns and rows.
		int tY = Rows - 1;
		int c = 0;
		for(int i = 0; i < NumOfFrames; i++) {
			int tX = tileWidth * c;
			int dY = tileHeight * tY;
			
			Color[] pixels = SpriteSheet.GetPixels(tX, dY, tileWidth, tileHeight);
			Texture2D sprite = new Texture2D(tileWidth, tileHeight);
			sprite.SetPixels(0, 0, tileWidth, tileHeight, pixels);
			sprite.Apply();
			frames.Add(sprite);
			
			if(c < Columns-1)
				c++;
			else {
				c = 0;
				// After Columns tiles the column resets and reading moves one row down.
				tY--;
			}
		}

		Initialize();


	}

	// Update is called once per frame
	public void Update () {
		// Each started coroutine runs its body at once and ends after one yield, so the clock
		// advances once per frame.
		if (IsPlaying)
		   StartCoroutine("UpdateOffset");
	}

	// Reset to a stopped state.
	public void Reset() {
		IsPlaying = false;
		currentTime = 0;
	} 

	// Used for OffsetGUI.
	public void Initialize() {
		currentTexture = frames[0];
		guiTexture.texture = currentTexture;
	}
	
	// Changes the texture's current spritesheet location based 
	// on the current animation's frames per second.
	IEnumerator UpdateOffset() {
		currentTime += Time.deltaTime;
		// For example, at 12 frames per second, 0.5 seconds gives index 6.
		int index = (int)(currentTime * FramesPerSecond);
		// Without Repeating, the clock keeps running and the last selected frame stays.
		if (index < NumOfFrames) {
			currentTexture = frames[index];
		} else if (Repeating) {
			currentTime = 0;
		}		
		guiTexture.texture = currentTexture;
	
		yield return null;
	}

}
