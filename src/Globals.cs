/*
 * Holds game-wide static settings and race state. The volume setters store the value and apply it
 * at once. Music volume goes to the AudioSource on a scene object named Music, if one exists.
 * Sound volume goes to the global AudioListener volume.
 */
using UnityEngine;

public static class Globals
{
	public static RaceState State;
	
	public static Melon PlayerMelon = Melon.Oscar;
	public static Level CurrentLevel = Level.Farm;
	public static bool UseAccelerometer;
	public static float SteeringSensitivity = 0.75f;

	static float musicVolume = 0.3f;
	public static float MusicVolume {
		get {
			return musicVolume;
		} 
		set {
			musicVolume = value;
			
			GameObject music = GameObject.Find ("Music");
			if (music != null) {
				music.audio.volume = musicVolume;
			}
		}
	}
	
	static float soundVolume = 0.8f;
	public static float SoundVolume {
		get {
			return soundVolume;
		} 
		set {
			soundVolume = value;
			
			AudioListener.volume = soundVolume;
		}
	}
	
	public enum RaceState
	{
		Init,
		Started,
		Finished
	}
	
	public enum Melon
	{
		/// <summary>
		/// Values start at 1, so a zero Melon value matches none of these names.
		/// </summary>
		Oscar=1,
		Gary=2,
		Melonie=3,
		Spike=4
	}

	public enum Level
	{
		Farm=1,
		City=2
	}
}
