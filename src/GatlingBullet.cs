/*
 * Flies forward at Speed per second and destroys itself after Range seconds or on its first hit:
 * chickens get a Die message and racers other than Owner take Damage, while other colliders are
 * passed through.
 */
using UnityEngine;

public class GatlingBullet : MonoBehaviour
{
	//Knobs
	public float Range;
	public float Speed;
	public MelonRacer Owner;
	public float Damage;

	void Start()
	{
		Invoke("Expire", Range);
	}

	void LateUpdate()
	{
		transform.Translate(0, 0, Time.deltaTime * Speed);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.name == "Chicken")
		{
			other.SendMessage("Die");
			Expire();
			return;
		}

		MelonRacer racer = other.GetComponent<MelonRacer>();
		if (racer != Owner && racer != null)
		{
			racer.TakeDamage(Damage);
			Expire();
		}
	}

	void Expire()
	{
		CancelInvoke("Expire");
		Destroy(gameObject);
	}
}
