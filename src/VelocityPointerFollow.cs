/*
 * Each physics step places this object followDistance ahead of the rigidbody along its direction
 * of travel, raised by heightOffset.
 */
using UnityEngine;

public class VelocityPointerFollow : MonoBehaviour
{
	//Knobs
	public Rigidbody followTarget;
	public float followDistance;
	public float heightOffset;

	//Refs
	private Transform myTransform;
	
	void Awake()
	{
		myTransform = transform;
	}

	void FixedUpdate()
	{
		if(followTarget)
		{
			myTransform.position = followTarget.position + followTarget.velocity.normalized * followDistance + new Vector3(0, heightOffset, 0);
		}
	}
}
