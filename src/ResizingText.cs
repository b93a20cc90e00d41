/*
 * Scales the font size by screen width over BaseScreenWidth, so 112 at 2048 pixels becomes 56 at
 * 1024.
 */
using UnityEngine;

public class ResizingText : MonoBehaviour {
	
	public bool				TopEdge;
	public bool				RightEdge;
	public int BaseScreenWidth = 2048;
	public int BaseSize = 112;
	
	
	// Use this for initialization
	protected void Start () {
		float scale = (float)Screen.width/BaseScreenWidth;
		
		guiText.fontSize = (int)(BaseSize*scale);
	}

}
