/*
 * Base class for collectible powerups. The first MelonRacer to enter the trigger becomes Owner,
 * the pickup's visual children are removed and its collider is disabled, PickedUp fires, and the
 * subclass hook Initialize runs. Activate, Pause and CleanUp are hooks for subclasses; Expire runs
 * CleanUp, raises Expired, clears the owner's slot and destroys the object.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
{
	public MelonRacer Owner;
	public float Energy;
	public float MaxEnergy;
	public event System.EventHandler Expired;
	public event System.EventHandler PickedUp;

	void Start()
	{
		Energy = MaxEnergy;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Owner == null)
		{
			MelonRacer racer = other.GetComponent<MelonRacer>();
			if (racer == null)
			{
				return;
			}
			racer.PickUpPowerup(this);
			Owner = racer;
			foreach (Transform child in transform)
			{
				Destroy(child.gameObject);
			}
			collider.enabled = false;
			RaisePickedUp();
			Initialize();
		}
	}

	protected virtual void Initialize()
	{

	}

	public virtual void Activate()
	{

	}

	/// <summary>
	/// Needs Owner set, so it applies only after pickup.
	/// </summary>
	public void Expire()
	{
		CleanUp();
		RaiseExpired();
		Owner.CurrentPowerup = null;
		Destroy(gameObject);
	}

	public virtual void Pause()
	{

	}

	public virtual void CleanUp()
	{
		
	}

	void RaiseExpired()
	{
		System.EventHandler handler = Expired;
		if (handler != null) 
		{
			Expired(this, null);
		}
	}
	
	void RaisePickedUp()
	{
		System.EventHandler handler = PickedUp;
		if (handler != null) 
		{
			PickedUp(this, null);
		}
	}
}
