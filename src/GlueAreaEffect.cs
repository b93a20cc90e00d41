/*
 * A temporary glue patch: unshielded racers that enter it are gooped and remembered, leaving
 * un-goops them, and after LifeSpan seconds it releases everyone still inside and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class GlueAreaEffect : MonoBehaviour
{
	private List<MelonRacer> goopedRacers = new List<MelonRacer>();
    //Knobs
	public float SlowFactor;
	public float LifeSpan;
        
    //Logic
    void Start()
    {
		StartCoroutine("DelayedDeath");
    }
    
	IEnumerator DelayedDeath()
	{
        yield return new WaitForSeconds(LifeSpan);

        // Turning the trigger off first stops new entries while the remembered racers are
        // released.
        collider.enabled = false;
		foreach (MelonRacer racer in goopedRacers)
		{
			racer.RemoveGooping(this);
		}

        Destroy(gameObject);
	}
    
    void OnTriggerEnter(Collider other)
    {
        MelonRacer racer = other.GetComponent<MelonRacer>();
        if (racer && !racer.IsShielded)
        {
			racer.ApplyGooping(this);
			goopedRacers.Add(racer);
        }
    }
    
	void OnTriggerExit(Collider other)
	{
        MelonRacer racer = other.GetComponent<MelonRacer>();
        if (racer)
        {
			racer.RemoveGooping(this);
			goopedRacers.Remove(racer);
        }
	}
}
