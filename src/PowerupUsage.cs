/*
 * Drives a circular energy meter for the player's current powerup. Init must run first to find the
 * player and subscribe. A powerup with positive MaxEnergy starts a repeating refresh, and its
 * expiry stops the refresh and empties the arc.
 */
using UnityEngine;

public class PowerupUsage : MonoBehaviour {
	
	public BuildCircleMesh circle;
	private MelonRacer player;
	private float updateInterval = 0.01f;
	
	public void Init(){
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<MelonRacer>();
		player.PowerupPickedUp += PlayerPowerupPickedUp;
	}
	
	void PlayerPowerupPickedUp (object sender, System.EventArgs e)
	{
		if(player.CurrentPowerup.MaxEnergy > 0 ){
			InvokeRepeating("UpdateCircle", 0.0f, updateInterval);
			
			// Setup expired event
			player.CurrentPowerup.Expired += PlayerCurrentPowerupExpired;
		}
	}
	
	void PlayerCurrentPowerupExpired (object sender, System.EventArgs e)
	{
		CancelInvoke("UpdateCircle");
		circle.startAngle = 0.0f;
		circle.endAngle = 0.0f;
	}
	
	private void UpdateCircle(){
		
		float percent = player.CurrentPowerup.Energy / player.CurrentPowerup.MaxEnergy;
		
		// The arc spans 180 ± 180×percent degrees; at half energy it runs from 90 to 270.
		circle.startAngle = 180f - (180f * percent);
		circle.endAngle = 180f + (180f * percent);
	}
}
