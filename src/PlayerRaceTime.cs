/*
 * Shows a racer's time in milliseconds: its recorded finish time once finished, otherwise the
 * elapsed race time, so 12.3456 s gives 12346.
 */
using UnityEngine;

public class PlayerRaceTime : RaceTime {
	public MelonRacer Melon;
	public RaceManager RaceManager;
	
	public override void ChangeTime() {
		if(Melon != null) {
			if(RaceManager.FinishedRaceTimes.ContainsKey(Melon)) {
				Milliseconds = RaceManager.FinishedRaceTimes[Melon];
			}
			else {
				Milliseconds = Mathf.RoundToInt((Time.time - RaceManager.RaceStartTime) * 1000);
			}
		}
	}
}
