/*
 * Launched with the owner's velocity plus an outward burst, it is pulled 0.8 units toward
 * TargetPoint every physics step. On its first collision it spawns a glue area on the ground
 * below (where it is, with no ground below), passing on SlowFactor and LifeSpan, then destroys
 * itself.
 */
using UnityEngine;

public class GlueBombProjectile : MonoBehaviour
{
	//Knobs
	public MelonRacer Owner;
	public Vector3 TargetPoint;
	public GameObject PoofPrefab;
	public GameObject AreaGoobPrefab;
	public float SlowFactor;
	public float LifeSpan;
	private bool exploded;

	//Lifecycle
	void Start()
	{
		Instantiate(PoofPrefab, transform.position + transform.forward, Quaternion.identity);
		rigidbody.velocity = Owner.Motor.movement.velocity;
		// Pushes the bomb away from the owner with force 300 within radius 30.
		rigidbody.AddExplosionForce(300,Owner.transform.position,30);
	}
	void FixedUpdate()
	{
		rigidbody.MovePosition(rigidbody.position + (TargetPoint - rigidbody.position).normalized * 0.8f);
	}

	void OnCollisionEnter(Collision collision)
	{
		Explode();
	}

	void Explode()
	{
		// Two colliders touched in one physics step explode it once.
		if (exploded) return;
		exploded = true;
		RaycastHit hit;
		if (!Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, 256))
			hit.point = transform.position;

		GameObject go = Instantiate(AreaGoobPrefab, hit.point, Quaternion.identity) as GameObject;
		GlueAreaEffect glueArea = go.GetComponent<GlueAreaEffect>();
		glueArea.SlowFactor = SlowFactor;
		glueArea.LifeSpan = LifeSpan;
		Destroy(gameObject);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(TargetPoint, 1);
	}
}
