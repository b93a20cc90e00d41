/*
 * A tractor path point that can drop onto the ground at Start. In the editor it is drawn as a
 * sphere, green when it sounds the horn.
 */
using UnityEngine;

public class TractorWaypoint : MonoBehaviour {
	
	// Use this to give a Waypoint's Y axis its geometry's value, when layer-8 ground lies below it.
	// Without this, the tractor may be too high off the ground.
	public bool Initialize;
	
	public bool PlayHornSound;

	// Use this for initialization
	void Start () {
		if (Initialize) { 
			RaycastHit hit;
			// The mask 1 << 8 limits the ray to colliders on layer 8.
			if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, 1 << 8))
				transform.position = hit.point;
		}
	}

	void OnDrawGizmos() {
		if (PlayHornSound) { 
			Gizmos.color = Color.green;
		} else { 
			Gizmos.color = Color.white;
		}
		Gizmos.DrawSphere(transform.position, 1.0f);
	}
}
