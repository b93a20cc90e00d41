/*
 * A throwable powerup. While owned, Update keeps TargetPoint at TargetOffset in the owner's local
 * space, dropped onto whatever layer 8 surface lies below it. Activate launches a projectile from
 * above and in front of the owner toward that point, hands it the radius and damage, plays the
 * toss sound and expires at once, so each TNT is used once.
 */
using UnityEngine;

public class TNT : Powerup 
{
	public GameObject ProjectilePrefab;
	public Vector3 TargetOffset;
	public Vector3 TargetPoint;
	public float ExplosionRadius;
	public float Damage;
	public AudioClip TossSound;
	float nextAutoAimUpdate;
	
	public override void Activate ()
	{
		if (Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.TNTUsed);
		}
		
		GameObject proj = Instantiate(ProjectilePrefab, Owner.transform.position + Owner.transform.up * 2 + Owner.transform.forward * 1, Quaternion.Euler(new Vector3(90,0,0))) as GameObject;
		TNTProjectile projController = proj.GetComponent<TNTProjectile>();
		projController.Owner = Owner;
		projController.TargetPoint = TargetPoint;
		projController.ExplosionRadius = ExplosionRadius;
		projController.Damage = Damage;
		Owner.audio.clip = TossSound;
		Owner.audio.volume = 0.75f; 
		Owner.audio.Play();
		Expire();
	}
	
	void Update()
	{
		if (Owner != null)
		{
			TargetPoint = Owner.transform.TransformPoint(TargetOffset);
			RaycastHit hit;
			Physics.Raycast(TargetPoint, Vector3.down, out hit, Mathf.Infinity, 1 << 8);
			// A missed raycast leaves hit.point at zero, so the point before projection is kept.
			if (hit.point != Vector3.zero)
			{
				TargetPoint = hit.point;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		if (Owner == null) return;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(TargetPoint, 1f);
	}
}
