/*
 * Shows a time as six digit textures, two each for minutes, seconds and hundredths. Subclasses
 * supply the value by overriding ChangeTime, which runs before the redraw on every LateUpdate. The
 * textures change only when Milliseconds differs from the value last drawn.
 */
using UnityEngine;

public class RaceTime : MonoBehaviour {
	
	public int 				Milliseconds;
	public Texture2D[] 		Numbers;
	public GUITexture 		M1; public GUITexture M2;
	public GUITexture 		S1; public GUITexture S2;
	public GUITexture 		L1; public GUITexture L2;
	
	private int lastMilliseconds;
	
	private void LateUpdate(){
		ChangeTime();
		UpdateTime();
	}
	
	public virtual void ChangeTime(){}
	
	private void UpdateTime(){
		if(Milliseconds != lastMilliseconds){
			System.TimeSpan t = new System.TimeSpan((Milliseconds) * System.TimeSpan.TicksPerMillisecond);
			// For 83450 ms this gives "01:23:45"; digits are read at positions 0, 1, 3, 4, 6 and
			// 7, skipping the colons.
			string timeString = string.Format("{0:00}:{1:00}:{2:00}", t.Minutes, t.Seconds, t.Milliseconds/10);
			M1.texture = Numbers[int.Parse(timeString.Substring(0, 1))];
			M2.texture = Numbers[int.Parse(timeString[1].ToString())];
			S1.texture = Numbers[int.Parse(timeString[3].ToString())];
			S2.texture = Numbers[int.Parse(timeString[4].ToString())];
			L1.texture = Numbers[int.Parse(timeString[6].ToString())];
			L2.texture = Numbers[int.Parse(timeString[7].ToString())];

			lastMilliseconds = Milliseconds;
		}
	}
}
