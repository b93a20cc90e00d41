/*
 * An on-screen button: raises ButtonUp when a click or a touch is released over its screen rect, and
 * is Touching while a touch rests on it. Disabled with ButtonEnabled(false), it ignores presses.
 */
using UnityEngine;

public class Button : ResizingImage {
	
	public bool						Touching;
	public event System.EventHandler	ButtonUp;
	
	private bool buttonEnabled = true;
	
	private Rect myButton {
		get {
			Rect button = new Rect(guiTexture.pixelInset);
			button.x += transform.position.x*Screen.width;
			button.y += transform.position.y*Screen.height;
			return button;
		}
	}
	
	public void ButtonEnabled(bool on){
		buttonEnabled = on;
	}
	
	private void Update () {
		Touching = false;
		if(!buttonEnabled){
			return;
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
			foreach(Touch t in Input.touches){
				if(myButton.Contains(t.position)){
					if(t.phase == TouchPhase.Ended){
						RaiseButtonUp();
					} else if(t.phase != TouchPhase.Canceled){
						Touching = true;
					}
				}
			}
		} else if(Input.GetMouseButtonUp(0) && myButton.Contains(Input.mousePosition)){
			RaiseButtonUp();
		}
	}
	
	private void RaiseButtonUp(){
		if(ButtonUp != null){
			ButtonUp(this, null);
		}
	}
}
