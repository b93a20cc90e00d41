/*
 * Animates a sprite sheet by shifting the UV offset of a mesh's main texture, one cell per Speed
 * seconds. Play restarts at frame 0 through a repeating invoke of UpdateOffset. Each tick advances
 * the frame and wraps at SpriteCount, or stops there when Loop is off. It then holds on any listed
 * pause frame, plays the audio tied to that frame and redraws through UpdateFrame. The component
 * registers itself with PauseManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaceAnimation : MonoBehaviour
{
	
	public MeshRenderer MyMesh;
	
	public int SpriteCount;
	public int TileX, TileY;
	
	public float Speed;
	public bool Loop;
	
	int currentFrame;
	
	public List<int> PauseFrames = new List<int>();
	public List<float> PauseTimes = new List<float>();
	
	public List<AudioFrame> AudioFrames = new List<AudioFrame> ();
	
	// Use this for initialization
	void Start ()
	{
		PauseManager.Instance.RegisterPauseable (this);
		
		currentFrame = 0;
		UpdateFrame ();
	}
	
	public void Play ()
	{
		Play (0f);
	}
	
	public void Play (float delay)
	{
		
		CancelInvoke ("UpdateOffset");
		currentFrame = 0;		
		
		InvokeRepeating ("UpdateOffset", delay, Speed);
		
	}
	
	public void Stop ()
	{
		CancelInvoke ("UpdateOffset");
	}
	
	public void Reset ()
	{
		currentFrame = 0;
		UpdateFrame ();
		CancelInvoke ("UpdateOffset");
	}
	
	void UpdateOffset ()
	{
		currentFrame++;

		if (currentFrame >= SpriteCount) {
			currentFrame = 0;
			
			if (!Loop) {
				Stop ();
				currentFrame = 0;
			}
		}
		
		if (PauseFrames.Contains (currentFrame)) {
			Stop ();
			// PauseFrames and PauseTimes are parallel lists, and the first matching entry chooses
			// how long to wait before ticking resumes.
			float wait = PauseTimes [PauseFrames.IndexOf (currentFrame)];
			
			InvokeRepeating ("UpdateOffset", wait, Speed);
		}
		
		foreach (var frame in AudioFrames) {
			if (frame.Frame == currentFrame) {
				audio.PlayOneShot (frame.Audio, 1f);
			}
		}
		
		UpdateFrame ();
	}
	
	void UpdateFrame ()
	{

		float index = currentFrame % (TileX * TileY);
		Vector2 size = new Vector2 (1.0f / TileX, 1.0f / TileY);

		float u = Mathf.Floor (index % TileX);
		float v = Mathf.Floor (index / TileX);

		// Rows are counted from the top of the texture. In a 4x4 sheet, frame 6 gives u=2 and v=1,
		// so the offset is (0.5, 0.5) with a scale of 0.25.
		Vector2 offset = new Vector2 (u * size.x, 1.0f - size.y - (v * size.y));
		
		MyMesh.material.SetTextureOffset ("_MainTex", offset);
		MyMesh.material.SetTextureScale ("_MainTex", size);
	}

	[System.Serializable]
	public class AudioFrame
	{
		public int Frame;
		public AudioClip Audio;
	}
}
