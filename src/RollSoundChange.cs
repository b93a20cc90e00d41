/*
 * A trigger that switches any entering MelonRacer's rolling sound to NewSoundIndex and ignores
 * other colliders.
 */
using UnityEngine;

public class RollSoundChange : MonoBehaviour {
	
	public int NewSoundIndex;

	void OnTriggerEnter(Collider other) {
		MelonRacer r = other.GetComponent<MelonRacer>();
		if (r != null) { 
			r.ChangeRollingSound(NewSoundIndex);
		}
	}  

}
