/*
 * Drives the racing HUD for the player's racer: the powerup icon and button, the lap number and
 * the race position. Start hooks the race manager's events. On initialization the object tagged
 * Player is found and its lap and powerup events are subscribed. After the race starts, the timer
 * and powerup meter are wired to that racer and the position refresh is scheduled every half
 * second. That refresh is scheduled only by the post-start event, and it does nothing until
 * initialization has set playerRacer.
 */
using UnityEngine;

public class PlayerRacingGUI : MonoBehaviour {
	
	public Texture2D		BoostIcon;
	public Texture2D 		ShieldIcon;
	public Texture2D		TNTIcon;
	public Texture2D 		CarrotIcon;
	public Texture2D 		GlueBombIcon;
	public Texture2D 		SeedGunIcon;
	public Texture2D 		SuperMelonIcon;
	
	public Texture2D[] 		LapNumbersYellow = new Texture2D[9];
	public Texture2D[] 		LapNumbersRed = new Texture2D[9];
	public Texture2D[]		PosNumbers = new Texture2D[10];
	public Texture2D[]		PosAbbrev = new Texture2D[4];
	
	public Button			PowerupButton;
	public GUITexture		PowerupIcon;
	public GUITexture		LapNumIcon;
	public GUITexture 		PosNumIcon;
	public GUITexture		PosAbbrevIcon;
	
	public RaceManager		RaceManager;
	public PowerupUsage		PowerupUsage;
	public PlayerRaceTime	PlayerTime;
	
	private MelonRacer playerRacer;
	private Player player;
	private float positionRefreshFrequency = 0.5f;
	
	public void Start(){
		if(RaceManager != null){
			RaceManager.RaceInitialized += HandleRaceManagerRaceInitialized;
			RaceManager.PostRaceStarted += HandleRaceManagerPostRaceStarted;
		}
	}
	
	// Subscribe for events from the player melon
	private void HandleRaceManagerRaceInitialized(object sender, System.EventArgs e){
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		playerRacer = playerObj.GetComponent<MelonRacer>();
		playerRacer.LapCompleted += PlayerLapCompleted;
		playerRacer.PowerupPickedUp += PlayerPowerupPickedUp;
		
		player = playerObj.GetComponent<Player>();
	}
	
	private void HandleRaceManagerPostRaceStarted(object sender, System.EventArgs e){
		PlayerTime.Melon = playerRacer;
		PowerupUsage.enabled = true;
		PowerupUsage.Init();
		InvokeRepeating("UpdatePositionUI", 0.0f, positionRefreshFrequency);
	}
	
	private void PlayerPowerupPickedUp(object sender, System.EventArgs e){
		// Reveal button
		PowerupButton.enabled = true;
		Powerup powerup = playerRacer.CurrentPowerup;
		if(powerup is Boost){
			PowerupIcon.texture = BoostIcon;
		} else if(powerup is Shield){
			PowerupIcon.texture = ShieldIcon;
		} else if(powerup is TNT){
			PowerupIcon.texture = TNTIcon;
		} else if(powerup is CarrotMissile){
			PowerupIcon.texture = CarrotIcon;
		} else if(powerup is GlueBomb){
			PowerupIcon.texture = GlueBombIcon;
		} else if(powerup is GatlingSeedGun){
			PowerupIcon.texture = SeedGunIcon;
		} else if(powerup is SuperMelon){
			PowerupIcon.texture = SuperMelonIcon;
		}
		
		// Setup expired event
		powerup.Expired += PlayerPowerupExpired;
	}
	
	private void PlayerPowerupExpired(object sender, System.EventArgs e){
		PowerupIcon.texture = null;
		PowerupButton.enabled = false;
	}
	
	private void PlayerLapCompleted(object sender, System.EventArgs e){
		// Laps outside 1 to NumberOfLaps keep the previous icon; lap 3 shows LapNumbersYellow[2].
		if(playerRacer.CurrentLap > 0 && playerRacer.CurrentLap <= RaceManager.NumberOfLaps){
			LapNumIcon.texture = LapNumbersYellow[playerRacer.CurrentLap-1];
		}
	}
	
	private void UpdatePositionUI(){
		if(playerRacer != null && Globals.State != Globals.RaceState.Init){
			
			if(Globals.State == Globals.RaceState.Finished){
				// Once the race is finished, the place comes from FinishedRacers order instead of
				// Racers; both indexes are zero based.
				int place = RaceManager.FinishedRacers.IndexOf(playerRacer);
				PosNumIcon.texture = PosNumbers[place];
				PosAbbrevIcon.texture = PosAbbrev[GetAbbreviation(place)];
				
			} else {
				int position = RaceManager.Racers.IndexOf(playerRacer);
				PosNumIcon.texture = PosNumbers[position];
				PosAbbrevIcon.texture = PosAbbrev[GetAbbreviation(position)];
			}
		}
	}
	
	/// <summary>
	/// Maps a zero-based place to a suffix texture index: 0, 1 and 2 keep their own index, 9 maps
	/// to 4, and every other place maps to 3, so fifth place (4) gets index 3.
	/// </summary>
	private int GetAbbreviation(int number){
		if(number == 0)
			return 0;
		if(number == 1)
			return 1;
		if(number == 2)
			return 2;
		if(number == 9)
			return 4;
		
		return 3;
	}
}
