/*
 * Hit points start from StartingHitPoints on Awake. TakeDamage ignores all damage while IsShielded
 * is set, subtracts smaller amounts, and explodes when the amount reaches the remaining points:
 * for example, 10 damage against 10 points explodes. Explode spawns the optional chunks prefab and
 * destroys the object.
 */
using UnityEngine;

public class Damageable : MonoBehaviour
{
	public GameObject ChunksPrefab;
	public float HitPoints;
	public float StartingHitPoints;
	public bool IsShielded;

	void Awake ()
	{
		HitPoints = StartingHitPoints;
	}

	public void TakeDamage (float amount)
	{
		if (IsShielded) {
			return;
		}

		if (amount >= HitPoints) {
			Explode ();
		} else {	
			HitPoints -= amount;
		}
	}

	public virtual void Explode ()
	{
		if (ChunksPrefab != null) {
			Instantiate (ChunksPrefab, transform.position, transform.rotation);
		}
		
		Destroy (gameObject);
	}
}
