// Stand-in of the Unity engine (4.x API): audio clips, sources and the listener's volume. Not the engine
// itself: nothing is heard; a source keeps its settings and a record of the clips it played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		readonly float clipLength;

		// Unity loads clips from assets; here the host makes them.
		public AudioClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] AudioClip playing;
		[NonSerialized] float startTime;
		// The stand-in's record of the clips played (Play and PlayOneShot), in order; not Unity API.
		[NonSerialized] public readonly List<AudioClip> PlayedClips = new List<AudioClip>();

		public bool isPlaying { get { return playing != null && Time.time - startTime < playing.length; } }

		public void Play()
		{
			if (clip == null) return;
			playing = clip;
			startTime = Time.time;
			PlayedClips.Add(clip);
		}
		public void Stop() { playing = null; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) PlayedClips.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; }
	}
}
