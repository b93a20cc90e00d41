/*
 * Receives messages sent upward by its RadioButton and Slider children and stores each choice in
 * Globals, picking the setting by the sender object's name; unmatched slider names are ignored.
 */
using UnityEngine;

public class SettingsScreen : MonoBehaviour {
	
	public void SteeringOptionChanged(RadioButton rb){
		if(rb.gameObject.name == "TiltSteeringOption"){
			Globals.UseAccelerometer = true;
		} else {
			Globals.UseAccelerometer = false;
		}
	}
	
	public void SliderValueChanged(Slider s){
		switch(s.gameObject.name){
		case "MusicVolumeSlider": Globals.MusicVolume = s.KnobValue; break;
		case "SoundVolumeSlider": Globals.SoundVolume = s.KnobValue; break;
		case "SteeringSensitivitySlider": Globals.SteeringSensitivity = s.KnobValue; break;
		}
	}
}
