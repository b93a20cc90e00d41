/*
 * Lives for lifeSpan seconds, then spawns sprayPrefab where it is and destroys itself; from one
 * second after Start, each collision also sprays at the first contact point.
 */
using UnityEngine;

public class SmallChunk : MonoBehaviour
{
	//Knobs
	public float lifeSpan;
	public GameObject sprayPrefab;

	//State
	private bool sprayEnabled;

	//Logic
	void Start()
	{
		Invoke("Despawn", lifeSpan);
		Invoke("ActivateSpray", 1.0f);
	}

	void OnCollisionEnter(Collision collision)
	{
		if (sprayPrefab != null && sprayEnabled)
		{
			Instantiate(sprayPrefab, collision.contacts[0].point, transform.rotation);
		}
	}

	void ActivateSpray()
	{
		sprayEnabled = true;
	}
	
	void Despawn()
	{
		if (sprayPrefab != null)
		{
			Instantiate(sprayPrefab, transform.position, transform.rotation);
		}

		Destroy(gameObject);
	}
}
