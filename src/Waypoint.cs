/*
 * A point of the track loop. Number 0 is the start line. The checker points lie across the track on
 * each side, so a racer's distance to the waypoint is the nearest of them. The waypoint faces along
 * the track: a respawned racer stands RespawnDistance before it, and the player's camera behind and
 * above that. Its trigger moves on each racer for which it is the next waypoint.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public int Number;
	public Waypoint NextWaypoint;
	public Vector3[] LeftDistanceCheckers = new Vector3[0];
	public Vector3[] RightDistanceCheckers = new Vector3[0];
	public float RespawnDistance = 5f;
	public float CameraDistance = 8f;
	public float CameraHeight = 4f;

	public float ClosestDistance(Vector3 point)
	{
		float closest = Vector3.Distance(point, transform.position);
		foreach (Vector3 v in LeftDistanceCheckers)
		{
			closest = Mathf.Min(closest, Vector3.Distance(point, v));
		}
		foreach (Vector3 v in RightDistanceCheckers)
		{
			closest = Mathf.Min(closest, Vector3.Distance(point, v));
		}
		return closest;
	}

	public Vector3 GetRespawnPoint()
	{
		return transform.position - transform.forward * RespawnDistance;
	}

	public Vector3 GetCameraPoint()
	{
		return GetRespawnPoint() - transform.forward * CameraDistance + Vector3.up * CameraHeight;
	}

	void OnTriggerEnter(Collider other)
	{
		MelonRacer racer = other.GetComponent<MelonRacer>();
		if (racer != null && racer.NextWaypoint == this)
		{
			racer.ReachWaypoint(this);
		}
	}
}
