/*
 * Drives a tractor around a closed loop of waypoints. Each frame it turns smoothly toward
 * CurrentWaypoint, moves forward and spins its wheels. Reaching that waypoint's trigger moves the
 * target to the next waypoint, wrapping to the first. Start registers with PauseManager, can
 * rebuild the list and caches the body and its first four children as wheels.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Tractor : MonoBehaviour {
	
	// PATH DATA //
	public bool Initialize;
	public List<TractorWaypoint> Waypoints = new List<TractorWaypoint>(); 
	public float Speed;

	// TRACKING //
	public TractorWaypoint CurrentWaypoint;

	// HORN SOUND //
	public AudioClip HornSound;

	// BODY & WHEELS //
	Transform body;
	Transform[] wheels = new Transform[4];

	// Use this for initialization
	void Start () {
		PauseManager.Instance.RegisterPauseable(this);
		if (Initialize) { 
			Waypoints.Clear();
			List<TractorWaypoint> temp = new List<TractorWaypoint>();
			temp.AddRange(GameObject.Find("TractorWaypoints").transform.GetComponentsInChildren<TractorWaypoint>());
			// Sorting is numeric: names "2" and "10" come out in that order. A name that is not an
			// integer makes Convert.ToInt32 throw.
			Waypoints.AddRange(temp.OrderBy(x => System.Convert.ToInt32(x.name)));
		}

		body = transform.GetChild(0);
		for (int i = 0; i < 4; i++) { 
			wheels[i] = body.GetChild(i);
		}
	}

	// Update is called once per frame
	void Update() {
		Quaternion targetRot = Quaternion.LookRotation(CurrentWaypoint.transform.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * 2f);
		transform.Translate(Vector3.forward * Speed * Time.deltaTime);
		foreach (Transform wheel in wheels) { 
			wheel.Rotate(new Vector3(0, 3, 0));
		}
	}

	void OnTriggerEnter(Collider other) { 
		TractorWaypoint w = other.GetComponent<TractorWaypoint>();
		if (w == null) { 
			return;
		} else if (w != CurrentWaypoint) { 
			return;
		} else if (w.PlayHornSound) {
			audio.PlayOneShot(HornSound);
		}

		// If CurrentWaypoint is not in the list, IndexOf gives -1 and the target becomes
		// Waypoints[0].
		int index = Waypoints.IndexOf(CurrentWaypoint);
		if (index + 1 < Waypoints.Count) { 
			CurrentWaypoint = Waypoints[index + 1];
		} else { 
			CurrentWaypoint = Waypoints[0];
		}
	}

}
