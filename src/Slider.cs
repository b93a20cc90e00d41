/*
 * A horizontal slider whose knob maps a value from 0 to 1 onto screen x. Init runs after the base
 * resizing. It fixes the knob's right limit at the knob's starting centre and the left limit 0.87
 * of the track width before that, then places the knob from the stored setting. Dragging with one
 * tracked finger or the held left mouse button clamps the knob, recomputes KnobValue and sends
 * SliderValueChanged upward.
 */
using UnityEngine;

public class Slider : ResizingImage {
	
	public GameObject		Knob;
	public string			ValueType;
	
	/// <summary>
	/// Rebuilt on each read because the knob moves: the pixel inset plus the viewport position
	/// times the screen size.
	/// </summary>
	private Rect myKnobButton{
		get {
			Rect knobButton = new Rect(Knob.guiTexture.pixelInset);
			knobButton.x += Knob.guiTexture.transform.position.x*Screen.width;
			knobButton.y += Knob.guiTexture.transform.position.y*Screen.height;
			return knobButton;
		}
	}
		
	
	private bool mouseKnobDown = false;
	private float knobMax;
	private float knobMin;
	public float KnobValue = 1.0f;
	/// <summary>
	/// -1 means no finger is dragging the knob.
	/// </summary>
	private int touchKnobFingerId = -1;
	
	protected override void Init (){
		knobMax = myKnobButton.x + Knob.guiTexture.pixelInset.width/2;
		knobMin = knobMax - (guiTexture.pixelInset.width*0.87f);

		RefreshValue();
	}
	
	public void RefreshValue(){
		
		if(ValueType == "MusicVolume"){
			KnobValue = Globals.MusicVolume;
		} else if(ValueType == "SoundVolume"){
			KnobValue = Globals.SoundVolume;
		} else if(ValueType == "SteeringSensitivity"){
			KnobValue = Globals.SteeringSensitivity;
		}
		
		Vector3 pos = Knob.transform.position;
		// This is the inverse of MoveKnob: value 0.5 with limits 100 and 300 puts the centre at
		// 200, which is then converted to a left edge in viewport units.
		pos.x = (KnobValue*(knobMax-knobMin)+knobMin-(Knob.guiTexture.pixelInset.width/2))/Screen.width;
		Knob.transform.position = pos;
	}
	
	// Update is called once per frame
	private void Update () {
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
			foreach(Touch t in Input.touches){
				if(t.fingerId == touchKnobFingerId){
					if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled){
						touchKnobFingerId = -1;
						return;
					} else if(t.phase == TouchPhase.Moved){
						MoveKnob(t.position.x);
					}
				}
				
				if(myKnobButton.Contains(t.position) && t.phase == TouchPhase.Began){
					touchKnobFingerId = t.fingerId;
				}
			}
		} else {
			if(Input.GetMouseButtonDown(0)){
				if(myKnobButton.Contains(Input.mousePosition)){
					mouseKnobDown = true;
				}
			}
			
			if(mouseKnobDown){
				if(Input.GetMouseButtonUp(0)){
					mouseKnobDown = false;
					return;
				} else {
					MoveKnob(Input.mousePosition.x);
				}
				
			}
		}
	}
	
	private void MoveKnob(float newX){
		if(newX > knobMax){
			newX = knobMax;
		} else if(newX < knobMin){
			newX = knobMin;
		}
		
		Vector3 pos = Knob.transform.position;
		pos.x = (newX-(Knob.guiTexture.pixelInset.width/2))/Screen.width;
		
		Knob.transform.position = pos;
		
		KnobValue = (newX-knobMin)/(knobMax-knobMin);
		
		SendMessageUpwards("SliderValueChanged", this);
	}
}
