/*
 * A powerup that dresses the owner in an outfit, floats it and marks it shielded while Energy
 * drains, and meanwhile zaps racers ahead with a laser. Each LateUpdate with no current target and
 * past the cooldown searches layer 12 within LaserDistance for the nearest racer inside a 30
 * degree cone in front. ZapTargetMelon then aims the beam, waits 0.75 seconds, and explodes the
 * target unless it is respawning or shielded by then. Pause ends the effects but keeps remaining
 * energy; CleanUp destroys the outfit and beam and unfloats the owner.
 */
using UnityEngine;
using System.Collections;

public class SuperMelon : Powerup 
{
	public GameObject OutfitPrefab;
	public Vector3 OutfitOffset;
	public GameObject FlashPrefab;
	public Vector3 FlashOffset;
	public GameObject PoofPrefab;
	public float LaserDistance;
	public GameObject LaserEffectPrefab;
	GameObject outfit;
	bool outfitOn;
	MelonRacer target;
	LaserBeamEffect laserEffect;
	float nextLaserTime;
	AudioSource ownerAudio;
	bool activated;
	public AudioClip ActivateSound;
	public AudioClip CapeLoop;
	public AudioClip EndSound;
	public AudioClip LaserLoop;
	public AudioClip LaserEnd;
	/// <summary>
	/// Seconds after a successful zap before the next search; an aborted zap sets no cooldown.
	/// </summary>
	float laserCooloffTime = 1f;
	bool firstTimeUse = true;
	
	protected override void Initialize()
	{
		outfit = Instantiate(OutfitPrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
		outfit.transform.parent = Owner.transform;
		outfit.transform.localPosition = OutfitOffset;
		
		SwitchOutfit(false);
		
		GameObject lObj = Instantiate(LaserEffectPrefab, transform.position, transform.rotation) as GameObject;
		laserEffect = lObj.GetComponent<LaserBeamEffect>();
		laserEffect.Owner = Owner.transform;
		
		ownerAudio = Owner.audio;
	}
	
	/// <summary>
	/// The flash appears only on the change from off to on.
	/// </summary>
	void SwitchOutfit(bool onOff)
	{
		if (outfitOn == false && onOff)
		{
			GameObject flashObj = Instantiate(FlashPrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
			flashObj.transform.parent = Owner.transform;
			flashObj.transform.localPosition = FlashOffset;
		}
		
		outfit.SetActive(onOff);
		SwitchChildren(onOff, outfit.transform);
		outfitOn = onOff;
	}
	
	/// <summary>
	/// Recurses into every descendant, since SetActive on the outfit alone leaves the descendants'
	/// own active flags unchanged.
	/// </summary>
	void SwitchChildren(bool onOff, Transform parent)
	{
		foreach(Transform child in parent)
		{
			child.gameObject.SetActive(onOff);
			SwitchChildren(onOff, child);
		}
	}
	
	public override void Activate ()
	{
		if(firstTimeUse && Owner.tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.SuperMelonUsed);
			firstTimeUse = false;
		}
		
		if (outfitOn == false)
		{
			SwitchOutfit(true);
			Owner.Float();
			Owner.IsShielded = true;
			
			ownerAudio.PlayOneShot(ActivateSound);
			
			Invoke("PlayCapeLoop", 0.5f);
		}
	}

	public override void Pause ()
	{
		CancelInvoke("PlayCapeLoop");
			
		ownerAudio.Stop();
		ownerAudio.PlayOneShot(EndSound);
		
		SwitchOutfit(false);
		Owner.Unfloat();
		Owner.IsShielded = false;
	}

	void LateUpdate ()
	{
		if (outfitOn)
		{
			if (Energy > 0)
			{
				Energy -= Time.deltaTime;
				
				// target stays set for the whole zap coroutine, which blocks new searches until
				// the coroutine clears it.
				if (target == null && nextLaserTime < Time.time)
				{
					Collider[] colliders = Physics.OverlapSphere(Owner.transform.position, LaserDistance, 1 << 12);
					foreach(Collider c in colliders)
					{
						// Reject Self
						MelonRacer racer = c.gameObject.GetComponent<MelonRacer>();
						if (racer == Owner)
						{
							continue;
						}
					
						// Check if within angle limit
					
						Vector3 direction = (c.transform.position - Owner.transform.position).normalized;
						float angle = Vector3.Angle(direction, Owner.transform.forward);
						// Accepts racers up to 30 degrees either side of the owner's facing.
						if (angle > 30f)
						{
							continue;
						}
					
						// Keeps the nearest candidate; with racers at 8 and 5 units, the 5-unit
						// one wins whatever the order.
						if (target == null || Vector3.Distance(Owner.transform.position, target.transform.position) > Vector3.Distance(Owner.transform.position, racer.transform.position))
						{
							target = racer;
						}
					}
				
					if (target != null)
					{
						StartCoroutine("ZapTargetMelon");
					}
				}
			}
			else 
			{
				Expire();
			}
		}
	}

	void PlayCapeLoop()
	{
		ownerAudio.PlayOneShot(CapeLoop);
	}
	
	IEnumerator ZapTargetMelon()
	{
		ownerAudio.PlayOneShot(LaserLoop);
		
		laserEffect.Target = target.transform;
		if (target.IsRespawining) 
		{
			laserEffect.Target = null;
			target = null;
			
			ownerAudio.PlayOneShot(LaserEnd);
			
			yield break;
		}
		yield return new WaitForSeconds(0.75f);
		
		// Checked again after the wind-up, so a target that gained a shield or crashed in the
		// meantime is spared.
		if (target.IsRespawining || target.IsShielded) 
		{
			laserEffect.Target = null;
			target = null;
			
			ownerAudio.PlayOneShot(LaserEnd);
			
			yield break;
		}
		
		// zap
		target.Explode();
		
		laserEffect.Target = null;
		target = null;
		
		ownerAudio.PlayOneShot(LaserEnd);
		
		nextLaserTime = Time.time + laserCooloffTime;
	}
	
	/// <summary>
	/// Also runs from Expire, so the owner is unfloated and unshielded even when energy runs out.
	/// </summary>
	public override void CleanUp ()
	{
		GameObject cloud = Instantiate(PoofPrefab, Owner.transform.position, Owner.transform.rotation) as GameObject;
		cloud.transform.parent = Owner.transform;
		
		ownerAudio.PlayOneShot(EndSound);
		
		Destroy(outfit.gameObject);
		Destroy(laserEffect.gameObject);
		Owner.Unfloat();
		Owner.IsShielded = false;
	}
}
