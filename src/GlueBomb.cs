/*
 * Tracks an aim point near the owner every frame and, when activated, throws one glue projectile
 * toward it, then expires.
 */
using UnityEngine;
public class GlueBomb : Powerup
{
	//Knobs
	public GameObject ProjectilePrefab;
	public Vector3 TargetOffset;
	public Vector3 TargetPoint;
	public float SlowFactor;
	public float LifeSpan;
    public AudioClip TossSound;

	//State
	private float nextAutoAimUpdate;

	//Lifecycle
	public override void Activate()
	{
		if (Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.GlueBombUsed);
		}

		// The projectile spawns two units above and one ahead of the owner.
		GameObject go = Instantiate(ProjectilePrefab, Owner.transform.position + Owner.transform.up * 2 + Owner.transform.forward * 1, Quaternion.Euler(new Vector3(90, 0, 0))) as GameObject;
		GlueBombProjectile projectile = go.GetComponent<GlueBombProjectile>();
		projectile.Owner = Owner;
		projectile.TargetPoint = TargetPoint;
		projectile.SlowFactor = SlowFactor;
		projectile.LifeSpan = LifeSpan;
        
        //Play fire sound
        Owner.audio.clip = TossSound;
        Owner.audio.volume = 0.75f;
        Owner.audio.Play();

		Expire();
	}
	
	void Update()
	{
		if (Owner != null)
		{
			// TargetOffset is in the owner's local space and is dropped onto the surface below by
			// a downward ray on layer mask 256; a missed ray leaves hit.point at zero, so the
			// unprojected point is kept.
			TargetPoint = Owner.transform.TransformPoint(TargetOffset);
			RaycastHit hit;
			Physics.Raycast(TargetPoint, Vector3.down, out hit, Mathf.Infinity, 256);
			if (hit.point != Vector3.zero)
			{
				TargetPoint = hit.point;
			}
		}
	}
}
