/*
 * Scales a GUITexture to the current screen width relative to BaseWidth, keeping its aspect ratio,
 * then calls Init so subclasses run after sizing. With a 1024-pixel screen and a 512-wide texture,
 * scale 0.5 gives a width of 256. TopEdge and RightEdge shift the inset by its own size so the
 * image extends down or left from its anchor.
 */
using UnityEngine;

public class ResizingImage : MonoBehaviour {
	
	public bool				Resize = true;
	public bool 			TopEdge;
	public bool				RightEdge;
	public int 				BaseWidth = 2048;
	public bool 			ClearTextureAfterStart;
	
	
	// Use this for initialization
	protected void Start () {
		if(Resize){
			float scale = (float)Screen.width/BaseWidth;
			Rect pixelInset = new Rect();
			pixelInset.width = Mathf.Ceil(guiTexture.texture.width * scale);
			pixelInset.height = Mathf.Ceil(guiTexture.texture.height * (pixelInset.width/guiTexture.texture.width));
			
			if(TopEdge){
				float newHeight = pixelInset.height*-1;
				pixelInset.y = newHeight;
				Mathf.Ceil(newHeight);
			}
			
			if(RightEdge){
				float newWidth = pixelInset.width*-1;
				pixelInset.x = newWidth;
				Mathf.Ceil(newWidth);
			}
			
			guiTexture.pixelInset = pixelInset;
		}
		
		if(ClearTextureAfterStart)
			guiTexture.texture = null;
		
		Init();
	}
	
	protected virtual void Init(){
		
	}
}
