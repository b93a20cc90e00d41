/*
 * Lets the player pick one of four melons by rolling them on and off screen. Activate returns
 * every melon to its start pose, hides it, selects index 0 and rolls melon 0 in. Next and Prev
 * wrap the index between 0 and 3 and write the matching choice to Globals.PlayerMelon at once.
 * They then start RollMelons with the outgoing melon, the incoming melon and a direction of 1 or
 * -1. The animating flag blocks new rolls until one completes, and the chosen melon's stats appear
 * only when its roll ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MelonSelectCarousel : MonoBehaviour {
	public GameObject[] MelonStats;
	public GameObject[] Melons;
	public Button NextButton;
	public Button PrevButton;
	
	public Vector3 originalMelonPos;
	public Vector3 originalMelonRot;
	
	public AudioClip rollSound;
	
	private bool animating = false;
	private int currentMelonIdx;
	
	private void Start() {
		NextButton.ButtonUp += new System.EventHandler(HandleNextButtonUp);
		PrevButton.ButtonUp += new System.EventHandler(HandlePrevButtonUp);
	}
	
	public void Activate() {
		for(int i = 0; i < Melons.Length; i++) {
			Melons[i].SetActive(false);
			Melons[i].transform.position = originalMelonPos;
			Melons[i].transform.rotation = Quaternion.Euler(originalMelonRot);
			Melons[i].GetComponent<FaceMorph>().Reset();
			MelonStats[i].SetActive(false);
		}
		currentMelonIdx = 0;
		
		ProcessMelonIdx();
		// Melons[1] fills the outgoing slot although it was just hidden and reset, so hiding it
		// again at the end changes nothing visible. Arguments travel in an ArrayList because
		// StartCoroutine by name accepts a single object.
		StartCoroutine("RollMelons", new ArrayList() { Melons[1], Melons[0], -1 });
	}
	
	private IEnumerator RollMelons(ArrayList vars) {
		GameObject prevMelon = vars[0] as GameObject;
		GameObject nextMelon = vars[1] as GameObject;
		int direction = (int)vars[2];
		
		animating = true;
		DisableMelonStats();
		nextMelon.SetActive(true);
		nextMelon.audio.PlayOneShot(rollSound, 1);
		
		// Direction 1 starts the incoming melon at x = 2 and sends the outgoing one toward x = -2;
		// direction -1 swaps the sides. The opposite z rotations of -180 and 180 times the
		// direction make both melons appear to roll.
		Vector3 temp = nextMelon.transform.position;
		temp.x = 2 * direction;
		nextMelon.transform.position = temp;
		
		temp = nextMelon.transform.rotation.eulerAngles;
		temp.z = -180 * direction;
		nextMelon.transform.rotation = Quaternion.Euler(temp);
		
		Vector3 offScreenPos = prevMelon.transform.position;
		offScreenPos.x = 2 * -direction;
		
		Vector3 offScreenRotEuler = prevMelon.transform.rotation.eulerAngles;
		offScreenRotEuler.z = 180 * direction;
		Quaternion offScreenRot = Quaternion.Euler(offScreenRotEuler);
		
		// Each pass moves both melons a fraction of their remaining gap scaled by deltaTime, so
		// motion slows near the end. The loop exits once the incoming melon is within 0.02 units
		// of originalMelonPos. The outgoing melon need not have reached its off-screen spot by
		// then.
		while(true) {
			nextMelon.transform.position =
				Vector3.Lerp(nextMelon.transform.position, originalMelonPos, Time.deltaTime * 5);
			nextMelon.transform.rotation = 
				Quaternion.Slerp(nextMelon.transform.rotation, Quaternion.Euler(originalMelonRot), Time.deltaTime * 7);
				prevMelon.transform.position =
				Vector3.Lerp(prevMelon.transform.position, offScreenPos, Time.deltaTime * 3);
			prevMelon.transform.rotation =
				Quaternion.Slerp(prevMelon.transform.rotation, offScreenRot, Time.deltaTime * 3);
			
			if(Vector3.Distance(nextMelon.transform.position, originalMelonPos) < 0.02f) {
				break;
			}
			yield return new WaitForSeconds(0.00000000001f);
		}
		
		// After the roll, both melons snap to originalMelonRot. The outgoing melon is hidden with
		// its face reset, and the incoming one plays its face morph.
		nextMelon.audio.Stop();
		nextMelon.GetComponent<FaceMorph>().Play(0.2f);
		nextMelon.transform.rotation = Quaternion.Euler(originalMelonRot);
		
		prevMelon.GetComponent<FaceMorph>().Reset();
		prevMelon.SetActive(false);
		prevMelon.transform.rotation = Quaternion.Euler(originalMelonRot);
		
		RefreshMelonStats();
		animating = false;
	}
	
	private void DisableMelonStats() {
		for(int i = 0; i < MelonStats.Length; i++) {
			MelonStats[i].SetActive(false);
		}
	}
	
	private void RefreshMelonStats() {
		for(int i = 0; i < MelonStats.Length; i++) {
			MelonStats[i].SetActive((i == currentMelonIdx) ? true : false);
		}
	}
	
	private void HandleNextButtonUp(object sender, System.EventArgs e) {
		if(!animating) {
			GameObject prevMelon = Melons[currentMelonIdx];
			IncreaseMelonIdx();
			StartCoroutine("RollMelons", new ArrayList() { prevMelon, Melons[currentMelonIdx], 1 });
		}
	}
	
	private void HandlePrevButtonUp(object sender, System.EventArgs e) {
		if(!animating) {
			GameObject prevMelon = Melons[currentMelonIdx];
			DecreaseMelonIdx();
			StartCoroutine("RollMelons", new ArrayList() { prevMelon, Melons[currentMelonIdx], -1 });
		}
	}
	
	private void IncreaseMelonIdx() {
		currentMelonIdx++;
		// The wrap bounds are fixed at 0 and 3, so Melons, MelonStats and the cases in
		// ProcessMelonIdx all need four entries.
		if(currentMelonIdx > 3) {
			currentMelonIdx = 0;
		}
		
		ProcessMelonIdx();
	}
	
	private void DecreaseMelonIdx() {
		currentMelonIdx--;
		if(currentMelonIdx < 0) {
			currentMelonIdx = 3;
		}
		
		ProcessMelonIdx();
	}
	
	private void ProcessMelonIdx() {
		if(currentMelonIdx == 0) {
			Globals.PlayerMelon = Globals.Melon.Oscar;
		}
		else if(currentMelonIdx == 1) {
			Globals.PlayerMelon = Globals.Melon.Gary;
		}
		else if(currentMelonIdx == 2) {
			Globals.PlayerMelon = Globals.Melon.Melonie;
		}
		else if(currentMelonIdx == 3) {
			Globals.PlayerMelon = Globals.Melon.Spike;
		}
	}
}
