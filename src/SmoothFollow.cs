using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	
	public float distance = 3.0f;
	
	public float height = 3.0f;
	
	public float damping = 5.0f;
	
	public bool smoothRotation = true;
	
	public float rotationDamping = 10.0f;
	
	// Use LateUpdate so that the object you're pulling along is moved first
	void LateUpdate ()
	{
		 if (target.gameObject.activeInHierarchy) {	
			// Determine where we want to be, including distance behind and height above the target
			Vector3 destination = target.TransformPoint (0, height, -distance);
			
			// Smoothly move towards that position using Vector3.Lerp().
			// This is framerate-dependent, but doesn't need to be.
			transform.position = Vector3.Lerp (transform.position, destination, Time.deltaTime * damping);
		
			if (smoothRotation) {
				// We want to face the target, but smoothly.
				// First determine which way we want to face...
				Quaternion rotation = Quaternion.LookRotation (target.position - transform.position, target.up);
			
				// ...then smoothly interpolate there from whichever way we are currently facing.
				transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * rotationDamping);
			} else {
				// Dumb mechanical way to do it.
				transform.LookAt (target, target.up);
			}		
		}
	} 
}
