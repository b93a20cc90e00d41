/*
 * Sends game-start, level-load and race-completion events to the score server, each as a form post
 * tagged with one session id. The id and the Connected flag are static, so they persist across
 * scenes and instances; only the first instance to start creates the session and, a second later,
 * logs the game start. Each Log method starts a coroutine by name that posts the form, yields each
 * frame until the request finishes or errors, and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ServerMessenger : MonoBehaviour
{
	public static readonly string ScoreServerAddress = "http://www.score-host.example/scores.ashx";
	public static readonly string ScoreBoardAddress = "http://www.score-host.example/HighScores.aspx";
	public static string SessionGUID = string.Empty;
	public RaceManager RaceManager;
	
	public static bool Connected;
	
	/// <summary>
	/// Sent as their integer values, so the numbers carry the meaning in the posted form.
	/// </summary>
	public enum LogEvent
	{
		GameLoaded = 1,
		LevelLoaded = 2,
		RaceCompleted = 3
	};

	void Start()
	{
		if (!Connected)
		{
			// Format N gives 32 hex digits without hyphens.
			SessionGUID = Guid.NewGuid().ToString("N");
			Debug.Log("ServerLog : Generated Session " + SessionGUID);
				
			Connected = true;
			
			Invoke("LogGameStart",1f);
		}
	}
	
	public void LogGameStart()
	{
		// Started by name, so the string must match the coroutine method's name exactly.
		StartCoroutine("GameStart");
	}
	
	IEnumerator GameStart()
	{
		WWWForm form = new WWWForm(); 
		form.AddField("action", "log");
		form.AddField("event", ((int)LogEvent.GameLoaded).ToString());
		form.AddField("data1", Application.absoluteURL);
		form.AddField("data3", Game.Version);
		form.AddField("session", SessionGUID);
		WWW www = new WWW(ScoreServerAddress, form);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		
		// Only the exact reply success counts as logged; an error or any other reply is written to
		// the log instead.
		if (www.text == "success")
		{
			Debug.Log("ServerLog : GameStart");
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("WWW Error: " + www.error);
		}
		else
		{
			Debug.Log("WWW Result = " + www.text);
		}
	}
	
	public void LogLevelLoaded()
	{
		StartCoroutine("LevelLoaded");
	}
	
	IEnumerator LevelLoaded()
	{
		WWWForm form = new WWWForm(); 
		form.AddField("action", "log");
		form.AddField("event", ((int)LogEvent.LevelLoaded).ToString());
		form.AddField("data1", ((int)Globals.CurrentLevel).ToString());
		form.AddField("data2", ((int)Globals.PlayerMelon).ToString());
		form.AddField("session", SessionGUID);
		
		WWW www = new WWW(ScoreServerAddress, form);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		
		if (www.text == "success")
		{
			Debug.Log("ServerLog : LevelLoaded");
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("WWW Error: " + www.error);
		}
		else
		{
			Debug.Log("WWW Result = " + www.text);
		}
	}
	
	public void LogRaceCompleted()
	{
		StartCoroutine("RaceCompleted");
	}
	
	IEnumerator RaceCompleted()
	{
		WWWForm form = new WWWForm(); 
		form.AddField("action", "log");
		form.AddField("event", ((int)LogEvent.RaceCompleted).ToString());
		form.AddField("data1", ((int)Globals.CurrentLevel).ToString());
		form.AddField("data2", ((int)Globals.PlayerMelon).ToString());
		// Requires RaceManager to be assigned and the player's entry already present in
		// FinishedRaceTimes, or this lookup fails.
		form.AddField("data3", this.RaceManager.FinishedRaceTimes[this.RaceManager.playerRacer].ToString());
		form.AddField("session", SessionGUID);
		
		WWW www = new WWW(ScoreServerAddress, form);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		
		if (www.text == "success")
		{
			Debug.Log("ServerLog : RaceCompleted");
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("WWW Error: " + www.error);
		}
		else
		{
			Debug.Log("WWW Result = " + www.text);
		}
	}
}
