/*
 * Each physics step, sweeps a 0.6-radius sphere from the followed racer along its motor velocity,
 * through the layers in the 16384 mask, and moves this marker to the first hit, recording that
 * hit's distance; with no hit, both keep their last values.
 */
using UnityEngine;

public class AvoidanceVelocityPointerFollow : MonoBehaviour
{
	public float distanceToObstacle;
	public MelonRacer FollowTarget;
	
	void FixedUpdate ()
	{
		
		RaycastHit hit;
		if (FollowTarget != null && Physics.SphereCast (new Ray (FollowTarget.transform.position, FollowTarget.Motor.movement.velocity), 0.6f, out hit, Mathf.Infinity, 16384)) {
			distanceToObstacle = hit.distance;
			transform.position = hit.point;
		}
	}
	
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawSphere (transform.position, 0.3f);
	}
}
