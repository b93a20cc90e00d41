/*
 * A tappable option in a group of RadioButton siblings under the same parent, where checking one
 * unchecks the rest. Init, called from the base Start after resizing, builds the screen hit
 * rectangle and collects the siblings. It then checks this option if it matches the stored
 * steering setting. A release over the option, by touch on mobile or by left mouse elsewhere,
 * sends SteeringOptionChanged to parents, checks the option and plays the optional sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadioButton : ResizingImage {
	
	public Texture2D				CheckedTexture;
	public Texture2D				UncheckedTexture;
	public bool						IsChecked;
	public string					ValueType;
	public string					Value;
	
	private Rect myButton;
	public AudioClip				SoundEffect;
	
	private List<RadioButton> otherButtons = new List<RadioButton>();
	
	protected override void Init (){
		// The hit area is the pixel inset offset by the transform's viewport position scaled to
		// pixels, so it covers the spot where the GUITexture is drawn.
		myButton = new Rect(guiTexture.pixelInset);
		myButton.x += transform.position.x*Screen.width;
		myButton.y += transform.position.y*Screen.height;
		
		RadioButton[] arbuttons = transform.parent.GetComponentsInChildren<RadioButton>();
		foreach(RadioButton rb in arbuttons){
			if(rb != this)
				otherButtons.Add(rb);
		}
		
		RefreshValue();
	}
	
	public void RefreshValue(){
		if(ValueType == "Steering"){
			if(Value == "Tilting" && Globals.UseAccelerometer){
				MakeChecked();
			} else if(Value == "Buttons" && !Globals.UseAccelerometer){
				MakeChecked();
			}
		}
	}
	
	// Update is called once per frame
	private void Update () {
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
			foreach(Touch t in Input.touches){
				if(myButton.Contains(t.position) && t.phase == TouchPhase.Ended){
					SendMessageUpwards("SteeringOptionChanged", this);
					MakeChecked();
					
					if(SoundEffect != null){
						Camera.main.audio.PlayOneShot(SoundEffect, 1f);
					}
				}
			}
		} else {
			if(Input.GetMouseButtonUp(0)){
				if(myButton.Contains(Input.mousePosition)){
					SendMessageUpwards("SteeringOptionChanged", this);
					MakeChecked();
					
					if(SoundEffect != null){
						Camera.main.audio.PlayOneShot(SoundEffect, 1f);
					}
				}
			}
		}
	}
	
	private void MakeChecked(){
		IsChecked = true;
		guiTexture.texture = CheckedTexture;
		
		foreach(RadioButton rb in otherButtons){
			rb.MakeUnchecked();
		}
	}
	
	public void MakeUnchecked(){
		IsChecked = false;
		guiTexture.texture = UncheckedTexture;
	}
}
