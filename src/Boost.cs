/*
 * A speed powerup whose first activation shows a flame on the owner, sets the owner's speed and
 * acceleration boost factors and plays a sound. Energy drains only while grounded; the boost
 * expires when Energy runs out or on pause, and CleanUp zeroes the factors and removes the flame.
 */
using UnityEngine;
public class Boost : Powerup
{
	//Knobs
	public float MaxSpeedIncreaseFactor;
	public float AccelerationFactor;
	public GameObject FlamePrefab;
	public Vector3 FlameOffset;
	public Vector3 FlameRotation;
    public AudioClip BoostStartSound;

	private bool firstTimeUse = true;

	//State
	private float newMaxSpeed;
	private GameObject flame;
	private bool flameOn;
    private AudioSource ownerAudio;

	//Lifecycle
	protected override void Initialize()
	{
		newMaxSpeed = Owner.Motor.movement.maxForwardSpeed * MaxSpeedIncreaseFactor;
		flame = Instantiate(FlamePrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
		flame.transform.parent = Owner.transform;
		flame.transform.localPosition = FlameOffset;
		flame.transform.localRotation = Quaternion.Euler(FlameRotation);
		flame.SetActive(false);

        AudioSource[] audioSources = Owner.GetComponents<AudioSource>();
        ownerAudio = audioSources[0];
	}

	public override void Activate()
	{
		// The usage statistic is submitted once per powerup instance, and only for the player's
		// racer.
		if (firstTimeUse && Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.BoostUsed);
			firstTimeUse = false;
		}

		// Later calls while the flame is on do nothing, so holding the button does not replay the
		// sound.
		if (!flameOn)
		{
			flameOn = true;
			flame.SetActive(true);
			Owner.PowerupSpeedBoost = MaxSpeedIncreaseFactor;
			Owner.PowerupAccelerationBoost = AccelerationFactor;
            ownerAudio.PlayOneShot(BoostStartSound, 1.0f);
		}
	}

	public override void Pause()
	{
		Expire();
	}

	void Update()
	{
		if (flameOn)
		{
			if (Energy > 0)
			{
				// Airtime costs no energy: with Energy 3, the boost lasts three seconds of
				// grounded driving.
				if (Owner.Motor.IsGrounded())
					Energy -= Time.deltaTime;
			}
			else
			{
				Expire();
			}
		}
	}

	public override void CleanUp()
	{
		Owner.PowerupSpeedBoost = 0;
		Owner.PowerupAccelerationBoost = 0;
		Destroy(flame.gameObject);
	}
}
