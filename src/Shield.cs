/*
 * A powerup that, once activated, shows a shield object on the owner, marks the owner shielded,
 * and drains Energy by elapsed time until it expires. A looping sound repeats every half second
 * after a 0.9 second delay. Pause turns it off without using it up, so it can be activated again;
 * CleanUp also destroys the shield object.
 */
using UnityEngine;

public class Shield : Powerup 
{
	public GameObject ShieldPrefab;
	public AudioClip ShieldStartSound;
	public AudioClip ShieldLoopSound;
	GameObject shield;
	bool shieldOn;
	AudioSource ownerAudio;
	bool firstTimeUse = true;
	
	const int cooldownFrames = 10;
	int lastFrameActivated;
	
	protected override void Initialize()
	{
		shield = Instantiate(ShieldPrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
		shield.transform.parent = Owner.transform;
		shield.SetActive(false);
		AudioSource[] sources = Owner.GetComponents<AudioSource>();
		// The first AudioSource on the owner; MelonRacer uses the second one for rolling.
		ownerAudio = sources[0];
	}
	
	void ShieldOn(bool on)
	{
		shieldOn = on;
		shield.gameObject.SetActive(on);
		Owner.IsShielded = on;
	}
	
	public override void Activate ()
	{
		if(firstTimeUse && Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.ShieldUsed);
			firstTimeUse = false;
		}
		if (shieldOn == false)
		{
			ShieldOn(true);
			ownerAudio.PlayOneShot(ShieldStartSound);
			InvokeRepeating("PlayShieldLooping", 0.9f, 0.5f);
		}
		
	}

	public override void Pause ()
	{
		CancelInvoke("PlayShieldLooping");
		ShieldOn(false);
		Owner.IsShielded = false;
	}
	
	void Update () 
	{
		if (shieldOn)
		{
			if (Energy > 0)
			{
				Energy -= Time.deltaTime;
			}
			else
			{
				Expire();
			}
		}
	}

	void PlayShieldLooping()
	{
		ownerAudio.PlayOneShot(ShieldLoopSound);
	}
	
	public override void CleanUp ()
	{
		CancelInvoke("PlayShieldLooping");
		ShieldOn(false);
		Destroy(shield.gameObject);
	}
}
