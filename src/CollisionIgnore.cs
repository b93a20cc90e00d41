/*
 * Tells physics to ignore contacts between the two colliders at start; Refresh applies the same
 * call again.
 */
using UnityEngine;

public class CollisionIgnore : MonoBehaviour
{
	public Collider ColliderA;
	public Collider ColliderB;

	// Use this for initialization
	void Start ()
	{
		Physics.IgnoreCollision (ColliderA, ColliderB);
	}

	public void Refresh ()
	{
		Physics.IgnoreCollision (ColliderA, ColliderB); 
	}
}
