/*
 * Drives the main camera along one straight leg from StartPoint toward EndPoint at a constant
 * speed, optionally kept aimed at LookAtTarget, and raises Finished once the camera is within 2
 * units of the end. Execute places the camera and starts the move, and Update advances it. A
 * disabled step jumps straight to its end pose and finishes at once. Skip stops the move without
 * raising Finished.
 */
using UnityEngine;
using System;

public class CinematicStep : MonoBehaviour
{
	public bool Enabled = true;
	public bool Initialize;
	public Vector3 StartPoint;
	public Vector3 EndPoint;
	public Vector3 LookAtTarget;
	public float MoveSpeed;
	public bool AnimateMelons; 
	
	bool executing;
	
	public event EventHandler Finished;

	// Use this for initialization
	void Start ()
	{
		if (Initialize && AnimateMelons) {
		}
	}
	
	public void Execute ()
	{
		if (Enabled) {
			Camera.main.transform.position = StartPoint;
			executing = true;
			
			if (AnimateMelons) {
				PlayMelonAnimations ();
			}
		} else {
			Camera.main.transform.position = EndPoint; 
			Camera.main.transform.LookAt (LookAtTarget);
			RaiseFinished ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (executing) { 		
			// Moves along the unit direction toward EndPoint, so the speed does not depend on the
			// remaining distance: MoveSpeed 50 gives 5 units per second.
			Camera.main.transform.position -= (Camera.main.transform.position - EndPoint).normalized * (MoveSpeed / 10f) * Time.deltaTime;
						
			// A zero vector means there is no look target; the gizmo code uses the same check.
			if (LookAtTarget != Vector3.zero) {
				Camera.main.transform.LookAt (LookAtTarget);
			}
			
			if (Vector3.Distance (Camera.main.transform.position, EndPoint) < 2f) {
				executing = false;
				RaiseFinished ();
			}
		}
	}
	
	void PlayMelonAnimations ()
	{
		GameObject player = GameObject.FindGameObjectWithTag ("Player");
		
		player.transform.FindChild("melon_face").GetComponent<FaceMorph>().Play();
	}
	
	void RaiseFinished ()
	{
		EventHandler handler = Finished;
		if (handler != null) {
			handler (this, null);
		}
	}
	
	public void Skip (bool last)
	{
		executing = false;
		// Only the final step snaps to its end pose, so skipping a whole sequence leaves the
		// camera where that sequence would have finished.
		if (last) {
			Camera.main.transform.position = EndPoint; 
			Camera.main.transform.LookAt (LookAtTarget);
		}
	}
	
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere (StartPoint, 1f);
		
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (EndPoint, 1f);
		
		if (LookAtTarget != Vector3.zero) {
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere (LookAtTarget, 1f);
		}
	}
}
