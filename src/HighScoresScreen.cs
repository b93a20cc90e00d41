/*
 * Fetches the top scores for the current level from the score server and fills a prebuilt list,
 * highlighting the row whose id matches playerScoreId. Activate shows a retrieving message and
 * starts GetHighScores, which checks the WWW request once per frame until it finishes or reports
 * an error.
 */
using UnityEngine;
using System.Collections;

public class HighScoresScreen : MonoBehaviour {
	public string playerScoreId;
	public TextWithShadow serverMessage;
	public Transform scoresList;
	public Transform highlight;
	public Button seeAllScoresButton;
	
	public void Start() {
		seeAllScoresButton.ButtonUp += new System.EventHandler(HandleSeeAllScoresButton);
	}
	
	private void HandleSeeAllScoresButton(object sender, System.EventArgs e) {
		Application.ExternalEval(
			"window.open('"+ServerMessenger.ScoreBoardAddress+"?Level="+(int)Globals.CurrentLevel+"','_blank')"
		);
	}
	
	public void Activate() {
		serverMessage.SetText("Retrieving...");
		highlight.gameObject.SetActive(false);
		StartCoroutine("GetHighScores");
	}
	
	/// <summary>
	/// The reply must start with "success|". The prefix and brackets are stripped, entries are
	/// split on "_", and each entry on "," into id, name and race time in milliseconds. For
	/// example, "success|topScores[7,x,61234_9,y,65000]" fills two rows. An empty entry ends the
	/// loop, and row i must already exist under scoresList.
	/// </summary>
	private IEnumerator GetHighScores() {
		WWWForm form = new WWWForm();
		form.AddField("action", "highscores");
		form.AddField("level", ((int)Globals.CurrentLevel).ToString());
		
		WWW www = new WWW(ServerMessenger.ScoreServerAddress, form);
		
		while(!www.isDone && string.IsNullOrEmpty(www.error)) { yield return null; }
		
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.Log("WWW Error: "+www.error);
			serverMessage.SetText("Sorry, we can't connect :(");
			yield break;
		}
		
		Debug.Log("WWW Result = "+www.text);
		if(www.text.StartsWith("success|")) {
			serverMessage.SetText(string.Empty);
			scoresList.gameObject.SetActive(true);
			seeAllScoresButton.gameObject.SetActive(true);
			string[] topScores =
				www.text.Replace("success|topScores[", string.Empty).Replace("]", string.Empty).Split("_"[0]);
			for(int i = 0; i < topScores.Length; i++) {
				if(topScores[i] == string.Empty) { break ; }
				string[] parts = topScores[i].Split(","[0]);
				string id = parts[0];
				string playerName = parts[1];
				string raceTime = parts[2];
				
				scoresList.GetChild(i).FindChild("Name").GetComponent<TextWithShadow>().SetText(playerName);
				scoresList.GetChild(i).FindChild("Time").GetComponent<RaceTime>().Milliseconds = int.Parse(raceTime);
				
				if(playerScoreId == id) {
					// Reparenting moves the highlight onto the matching row, so the following
					// localPosition is relative to that row.
					highlight.parent = scoresList.GetChild(i);
					highlight.gameObject.SetActive(true);
					highlight.localPosition = new Vector3(0, -0.05f, -10);
				}
			}
		}
		else {
			serverMessage.SetText("Sorry, we can't connect :(");
		}
	}
}
