/*
 * Sets the same text on this label and on its black shadow child.
 */
using UnityEngine;

public class TextWithShadow : MonoBehaviour {
	
	public GUIText childText;
	
	public void SetText (string text) {
		guiText.text = text;
		childText.text = text;
		childText.color = Color.black;
	}
}
