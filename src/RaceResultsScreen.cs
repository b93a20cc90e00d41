/*
 * Every 0.1 seconds, rearranges the results board so each racer's name and time sit in the slot
 * matching that racer's index in RaceManager.Racers. It also moves the highlight onto the player's
 * row. Names and Times hold the screen-relative slot positions for each place.
 */
using UnityEngine;

public class RaceResultsScreen : MonoBehaviour {
	
	public Vector2[] 	Names;
	public Vector2[] 	Times;
	
	public GUITexture 	OscarName;
	public GUITexture 	MelonieName;
	public GUITexture 	GaryName;
	public GUITexture 	SpikeName;
	
	public Transform	OscarTime;
	public Transform 	MelonieTime;
	public Transform 	GaryTime;
	public Transform 	SpikeTime;
	
	public Transform	Highlight;
	
	public RaceManager RaceManager;
	
	private float nextRefreshTime;
	private float refreshInterval = 0.1f;
	
	private void LateUpdate (){
		if(nextRefreshTime < Time.time){
			int index = 0;
			foreach(MelonRacer r in RaceManager.Racers){
				GUITexture nameGUI = null;
				Transform timeGUI = null;
				
				// Racers are matched to their name and time elements by name string.
				if(r.Name == "Oscar"){
					nameGUI = OscarName;
					timeGUI = OscarTime;
				} else if(r.Name == "Melonie"){
					nameGUI = MelonieName;
					timeGUI = MelonieTime;
				} else if(r.Name == "Gary"){
					nameGUI = GaryName;
					timeGUI = GaryTime;
				} else if(r.Name == "Spike"){
					nameGUI = SpikeName;
					timeGUI = SpikeTime;
				}
				
				// z stays zero, and the slot index follows order in Racers, so Names and Times
				// need at least as many entries as there are racers.
				Vector3 position = Vector3.zero;
				position.x = Names[index].x;
				position.y = Names[index].y;
				nameGUI.transform.position = position;
				
				if(r.tag == "Player"){
					Vector3 hpos = Highlight.position;
					// The highlight keeps its x and sits 0.04 below the name's y.
					hpos.y = position.y-0.04f;
					Highlight.position = hpos;
				}
				
				position.x = Times[index].x;
				position.y = Times[index].y;
				timeGUI.position = position;
				
				index++;
			}
			
			nextRefreshTime = Time.time + refreshInterval;
		}
	}
}
