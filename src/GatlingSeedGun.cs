/*
 * A rapid-fire powerup. Initialize attaches a gun to the owner, and Activate fires bullets
 * alternately from the left and right barrels every FireRate seconds, with start, loop and end
 * sounds. Energy drains one unit per second while firing. Pause only stops the gun, while an empty
 * Energy expires the powerup and CleanUp destroys the gun.
 */
using UnityEngine;
public class GatlingSeedGun : Powerup
{
	//Knobs
	public GameObject GunPrefab;
	public GameObject BulletPrefab;
	public AudioClip StartSound;
	public AudioClip LoopSound;
	public AudioClip EndSound;
	public Vector3 GunOffset;
	public Vector3 RightBarrelOffset;
	public Vector3 LeftBarrelOffset;
	public float FireRate;

	private bool firstTimeUse = true;

	//Refs
	private AudioSource ownerAudio;
	private GameObject gun;
	private Transform gunTransform;
	private Transform leftBarrel;
	private Transform rightBarrel;
	private Transform barrelFlash;

	//State
	private bool gunOn;
	private bool fireRight;
	
	//Lifecycle
	protected override void Initialize()
	{
		gun = Instantiate(GunPrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
		gunTransform = gun.transform;
		gunTransform.parent = Owner.transform;
		gunTransform.localPosition = GunOffset;
		leftBarrel = gun.transform.FindChild("LeftBarrel");
		rightBarrel = gun.transform.FindChild("RightBarrel");
		barrelFlash = gun.transform.FindChild("Flash");

        AudioSource[] audioSources = Owner.GetComponents<AudioSource>();
        ownerAudio = audioSources[0];
	}
	
	public override void Activate()
	{
		if (firstTimeUse && Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.GatlingSeedGunUsed);
			firstTimeUse = false;
		}

		// Repeated activations while firing do nothing; the loop sound first plays when the start
		// clip ends and then repeats every loop clip length.
		if (!gunOn)
		{
			gunOn = true;
			gun.SetActive(true);
			ownerAudio.PlayOneShot(StartSound, 1.0f);
			InvokeRepeating("FireBarrel", 0.25f, FireRate);
			InvokeRepeating("PlayLoopSound", StartSound.length, LoopSound.length);
		}
	}
	
	/// <summary>
	/// Leaves the gun model active and Energy untouched, so a later Activate resumes firing.
	/// </summary>
	public override void Pause()
	{
		CancelInvoke("PlayLoopSound");
        ownerAudio.Stop();
        ownerAudio.PlayOneShot(EndSound, 1.0f);
		CancelInvoke("FireBarrel");
		gunOn = false;
	}

	void Update()
	{
		if (gunOn)
		{
			if (Energy > 0)
			{
				Energy -= Time.deltaTime;

				leftBarrel.RotateAroundLocal(Vector3.forward, Time.deltaTime * -5);
				rightBarrel.RotateAroundLocal(Vector3.forward, Time.deltaTime * 5);
			}
			else
			{
				Expire();
			}
		}
	}

	/// <summary>
	/// Starting with the left barrel, shots alternate sides; with FireRate 0.1 that is ten shots
	/// per second, each flash showing for 0.05 seconds.
	/// </summary>
	void FireBarrel()
	{
		Vector3 barrelOffset = Vector3.zero;
		if (fireRight)
		{
			barrelOffset = RightBarrelOffset;
		}
		else
		{
			barrelOffset = LeftBarrelOffset;
		}

		barrelFlash.localPosition = barrelOffset;
		barrelFlash.gameObject.SetActive(true);
		Invoke("FlashOff", FireRate / 2);

		// The barrel offset is converted from gun space to world space, so each bullet leaves
		// where the flash sits, facing the gun's direction.
		GameObject bulletGO = Instantiate(BulletPrefab, gunTransform.TransformPoint(barrelOffset), gunTransform.rotation) as GameObject;
		GatlingBullet bullet = bulletGO.GetComponent<GatlingBullet>();
		bullet.Owner = Owner;

		fireRight = !fireRight;
	}

	void PlayLoopSound()
	{
        ownerAudio.PlayOneShot(LoopSound, 1.0f);
	}

	void FlashOff()
	{
		barrelFlash.gameObject.SetActive(false);
	}
	
	public override void CleanUp()
	{
        ownerAudio.Stop();
        ownerAudio.PlayOneShot(EndSound, 1.0f);
		CancelInvoke("FireBarrel");
		Destroy(gun.gameObject);
	}
}
