/*
 * The projectile launched by TNT. It starts with the owner's velocity plus an outward explosion
 * force, then each physics step moves 0.8 units straight toward TargetPoint. Any collision
 * explodes it: an explosion effect is placed on the ground below, objects named Chicken receive
 * Die, and each distinct Damageable on layers 12 or 10 other than the owner takes Damage once
 * before the projectile is destroyed.
 */
using UnityEngine;

public class TNTProjectile : MonoBehaviour 
{
	public MelonRacer Owner;
	public Vector3 TargetPoint;
	public GameObject PoofPrefab;
	public GameObject ExplosionPrefab;
	public float ExplosionRadius;
	public float Damage;
	private bool exploded;
	
	void Start()
	{
		Instantiate(PoofPrefab, transform.position + transform.forward, Quaternion.identity);
		rigidbody.velocity = Owner.Motor.movement.velocity;
		rigidbody.AddExplosionForce(300, Owner.transform.position, 30);
	}
	
	void FixedUpdate() 
	{
		// Moves a fixed 0.8 units per physics step; at the default 50 steps per second that is 40
		// units per second.
		rigidbody.MovePosition(rigidbody.position + ((TargetPoint - rigidbody.position).normalized * 0.8f));
	}
	
	void OnCollisionEnter (Collision collision)
	{
		Explode();
	}
	
	void Explode()
	{
		// Two colliders touched in one physics step explode it once.
		if (exploded) return;
		exploded = true;
		RaycastHit hit;
		// With no layer 8 ground below, the effect spawns at the projectile itself.
		if (!Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, 1 << 8))
			hit.point = transform.position;
		Instantiate(ExplosionPrefab, hit.point, Quaternion.identity);
		
		// melon layer (12) Or chicken layer (10)
		Collider[] melonsInRadius = Physics.OverlapSphere(transform.position, ExplosionRadius, 1 << 12);
		Collider[] chickensInRadius = Physics.OverlapSphere(transform.position, ExplosionRadius, 1 << 10);
		
		Collider[] colliders = new Collider[melonsInRadius.Length + chickensInRadius.Length];
		
		melonsInRadius.CopyTo(colliders, 0);
		chickensInRadius.CopyTo(colliders, melonsInRadius.Length);
		
		System.Collections.Generic.List<Damageable> damaged  = new System.Collections.Generic.List<Damageable>();
		
		foreach(Collider c in colliders)
		{
			// Reject Self
			MelonRacer racer = c.GetComponent<MelonRacer>();
			// The thrower is never hurt by its own blast.
			if (racer == Owner)
			{
				continue;
			}
			
			if(c.name == "Chicken")
			{
				c.SendMessage("Die");
			}
			
			Damageable d = c.GetComponent<Damageable>();
			if (d == null)
			{
				continue;
			}
			
			// An object with several colliders in range would otherwise be damaged once per
			// collider.
			if (damaged.Contains(d) == true)
			{
				continue;
			}
			
			damaged.Add(d);
		}

		foreach(Damageable d in damaged)
		{
			// The player's stat counts every damaged object, not only melons.
			if(Owner.tag == "Player")
			{
				Statistics.Submit(Statistics.StatType.MelonsExploded);
			}
			
			d.TakeDamage(Damage);
		}
			
		Destroy(gameObject);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(TargetPoint, 1f);
	}
}
