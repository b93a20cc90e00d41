/*
 * Fires one homing carrot missile and then expires, so each pickup gives a single shot.
 */
using UnityEngine;
public class CarrotMissile : Powerup
{
    //Knobs
    public AudioClip FireSound;
	public GameObject CarrotMissileProjectilePrefab;
	public float Damage;
	public float AutoTargetDistance = 50;

	public override void Activate ()
	{
		if (Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.CarrotMissilesUsed);
		}

		GameObject carrotMissileProjectileGO = Instantiate(CarrotMissileProjectilePrefab, Owner.transform.position + Owner.transform.forward * 2, Owner.transform.rotation) as GameObject;
		CarrotMissileProjectile carrotMissileProjectile = carrotMissileProjectileGO.GetComponent<CarrotMissileProjectile>();
		carrotMissileProjectile.Owner = Owner;
		carrotMissileProjectile.NextWaypoint = Owner.NextWaypoint;
		carrotMissileProjectile.Damage = Damage;
		// The owner's current speed is added to the missile's base velocity so it leaves faster
		// than the shooter is moving.
		carrotMissileProjectile.Velocity += Owner.Motor.movement.velocity.magnitude;
		carrotMissileProjectile.Fire();
        
        //Play fire sound
        Owner.audio.clip = FireSound;
        Owner.audio.volume = 1;
        Owner.audio.Play();

		Expire();
	}
}
