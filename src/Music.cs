using UnityEngine;

public class Music : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		gameObject.audio.volume = Globals.MusicVolume;
	}
}
