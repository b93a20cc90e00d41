/*
 * Plays the Inspector-assigned clips one after another on this object's AudioSource. The first
 * clip starts after StartTime seconds and the next follows every LoopTime seconds, cycling through
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoopingSounds : MonoBehaviour {
	
	// How this works:
	// Some AudioClips are added in the Inspector view.
	// After a delay (StartTime), the AudioSource begins
	// playing the clips (mainly applies to randomized background noise).
	// Following that is a delay (LoopTime).
	// The idx variable allows for easy incrementing of clips.
	
	public List<AudioClip> Clips;
	public float StartTime;
	public float LoopTime;
	
	private int idx = 0;
	
	// Use this for initialization
	void Start () {
		InvokeRepeating("PlayClip", StartTime, LoopTime);
	}
	
	// Method for playing clips.
	void PlayClip() {
		// The index advances before it is used, so with two or more clips the first call plays
		// Clips[1], and Clips[0] plays only after the wrap.
		idx++;
		if (idx == Clips.Count) {
			idx = 0;
		}
		audio.clip = Clips[idx];
		audio.Play();
	}
}
