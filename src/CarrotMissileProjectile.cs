/*
 * Once fired, it flies along its local forward axis toward NextWaypoint and follows the waypoint
 * chain. A scan every 0.2 seconds looks for a racer ahead, and once one is found the missile turns
 * straight at it each frame. It explodes within one unit of the target (dealing Damage), on
 * touching layer 10, or when LifeSpan runs out.
 */
using UnityEngine;

public class CarrotMissileProjectile : MonoBehaviour
{
	//Knobs
	public MelonRacer Owner;
	public MelonRacer Target;
	public Waypoint NextWaypoint;
	public GameObject ExplosionPrefab;
	public float Damage;
	public float TargetDistance;
	public float Velocity;
	public float MaxVelocity;
	public float RotationDamping;
	public float LifeSpan;
	public GameObject PoofPrefab;

	//State
	private bool ready;
	private bool exploded;
	private float nextSeekTime;
	private float seekInterval = 0.2f;

	//Lifecycle
	public void Fire()
	{
		//Set the next seek time
		nextSeekTime = Time.time + seekInterval;

		// Update does nothing until ready is set here, so the fields must be assigned before Fire.
		ready = true;
		Instantiate(PoofPrefab, transform.position + transform.forward, Quaternion.identity);
		// Tweens Velocity from its current value to MaxVelocity over half a second through
		// SpeedUp.
		LeanTween.value(this.gameObject, "SpeedUp", Velocity, MaxVelocity, 0.5f);
		//Start a timer after which this missile will explode
		Invoke("Explode", LifeSpan);
	}

	void Update()
	{
		if (ready)
		{
			//Move forward
			Vector3 movement = Vector3.forward * Velocity * Time.deltaTime;
			transform.Translate(movement);
			//if I have a target, see if I have collided
			if (Target != null)
			{
				// Once a target is held, the missile snaps to face it each frame instead of
				// turning gradually, and no further scans run.
				transform.LookAt(Target.transform.position);

				if (Vector3.Distance(transform.position, Target.transform.position) < 1)
				{
					Target.TakeDamage(Damage);

					Explode();
				}
			}
			else
			{
				//if I can't find a target, then turn to face the next waypoint
				Quaternion desiredRotation = Quaternion.LookRotation(NextWaypoint.transform.position - transform.position, NextWaypoint.transform.up);
				transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime * RotationDamping);

				//if it is time to look for a target, go look
				if (nextSeekTime < Time.time)
				{
					TryAcquireTarget();
					nextSeekTime = Time.time + seekInterval;
				}

				//if I have reached the next waypoint, then switch to the next new one
				if (Vector3.Distance(transform.position, NextWaypoint.transform.position) < 3)
				{
					// Within three units of a waypoint the missile moves on to the next one in the
					// chain.
					NextWaypoint = NextWaypoint.NextWaypoint;
				}

			}
		}
	}
                
    void SpeedUp(float val)
    {
        Velocity = val;
    }
	/// <summary>
	/// Scans a TargetDistance-radius sphere with layer mask 4096, skipping the owner, and keeps the
	/// closest racer found.
	/// </summary>
	private void TryAcquireTarget()
	{
		//Get all Colliders within a sphere of range
		Collider[] colliders = Physics.OverlapSphere(transform.position, TargetDistance, 4096);

		foreach (Collider c in colliders)
		{
			//Get the melon racer component
			MelonRacer racer = c.gameObject.GetComponent<MelonRacer>();

			//if I found Myself
			if(racer == Owner)
			{
				//skip it
				continue;
			}

			Vector3 racerDirection = (c.transform.position - transform.position).normalized;
			// Racers more than 80 degrees off the missile's forward direction are ignored.
			float angle = Vector3.Angle(racerDirection, transform.forward);
			//if the found racer is not in front of me
			if (angle > 80)
			{
				//skip it
				continue;
			}

			//if No target set, or the target found is closer than my old target
			if (Target == null || Vector3.Distance(transform.position, Target.transform.position) > Vector3.Distance(transform.position, racer.transform.position))
			{
				//use the new one as the target
				Target = racer;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		//if I hit something in the grindable layer
		if (other.gameObject.layer == 10)
		{
			if(other.name == "Chicken")
			{
				other.SendMessage("Die");
			}
			Explode();
		}
	}

	void Explode()
	{
		// Two triggers touched in one physics step explode it once.
		if (exploded) return;
		exploded = true;
		// Cancels the tween and the pending timed Explode so neither runs after the missile is
		// gone.
		LeanTween.cancel(this.gameObject);
		CancelInvoke("Explode");
		Instantiate(ExplosionPrefab, transform.position, transform.rotation);
		Destroy(this.gameObject);
	}

	void OnDrawGizmos()
	{
		Vector3 position = Vector3.zero;
		if(Target != null)
		{
			position = Target.transform.position;
			Gizmos.color = Color.red;
		}
		else
		{
			position = NextWaypoint.transform.position;
			Gizmos.color = Color.green;
		}

		Gizmos.DrawSphere(position, 1);
		Gizmos.DrawLine(transform.position, position);
	}
}
