/*
 * Checks at startup, when enforce is set, that the build is genuine and that the web player's page
 * and src values name the selected profile's site, optionally also awaiting a handshake reply from
 * the page. Any failed check starts Invalidate, which posts a piracy report to the score server,
 * then opens the profile's game page and loads the Unauthorized level whatever the report's
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
// SecurityCheck
// This script checks if the game is being served on the valid URL
// this is done by using a combination of tests.  
// (1) the first test is app.absoluteURL, which is a parameter passed to the plugin by the 
//     browser
// (2) the second test is app.srcValue, which is another value passed to the plugin by 
//     the browser.  this can be set in the HTML file like this:  <param name="src"  value="someUrlToFile" />
// if a test fails, the piracy is reported to the score server, the game's page is opened
// and the "Unauthorized" level is loaded.
public class SecurityCheck : MonoBehaviour
{
	// each profile names the site where this game is supposed to be located
	// and the URL of the game's page on that site
	public bool enforce;	// this toggles the enforcement, and we want to set this to false
				// when debugging and true when we deploy.
	public int profileIdx;
	/// <summary>
	/// Selected by profileIdx in Start; an index outside the array throws there.
	/// </summary>
	public SecurityProfile[] profiles;
	/// <summary>
	/// Set by WoogliePong and read once by ValidateWooglie after its delay.
	/// </summary>
	bool wooglieValidated = false;
	string gameUrl;
	string siteName;
	bool wooglieCheck;
	
	[System.Serializable]
public class SecurityProfile
{
	public string gameUrl;
	public string siteName;
	public bool wooglieCheck;
}

	void Start ()
	{
		// Copied before any check runs, since ValidURL and Invalidate read these fields.
		gameUrl = profiles[profileIdx].gameUrl;
		siteName = profiles[profileIdx].siteName;
		wooglieCheck = profiles[profileIdx].wooglieCheck;
		if (enforce)
		{
			Debug.Log("Security Check | gameurl: " + gameUrl + " | siteName: " + siteName);
			
			CheckGenuine();
			
			TestPiracy();
			
			if (wooglieCheck)
			{
				Debug.Log("Wooglie Check");
				Application.ExternalEval("HelloWooglie();");
				StartCoroutine(ValidateWooglie());
			}
		}
	}
	
	IEnumerator ValidateWooglie()
	{
		// The page has five seconds to answer the HelloWooglie call through WoogliePong before the
		// handshake counts as failed.
		yield return new WaitForSeconds(5);
		
		if (!wooglieValidated)
		{
			StartCoroutine( Invalidate() );
		}
	}
	
	/// <summary>
	/// Any call counts as a reply; the reply text is ignored.
	/// </summary>
	public void WoogliePong(string reply)
	{
		wooglieValidated = true;
	}
	
	void CheckGenuine()
	{
		// Where the genuine check is unavailable, the build passes.
		if( Application.genuineCheckAvailable && !Application.genuine )
		{
			StartCoroutine( Invalidate() );
		}
	}
	
	void TestPiracy ()
	{
		// Outside the web player the URL tests are skipped entirely.
		if (!Application.isWebPlayer)
		{
			return;
		}
		
		// (1) we see that the abolute URL of the page contains the target URL
		if( !ValidURL( Application.absoluteURL ) )
		{
			StartCoroutine( Invalidate() );
			return;
		}
		
		// (2) we see that the src property of the page is not just www.whatsoever.whatever
		// if the src property is www.whatsoever.whatever, then the location tag may be spoofed
		if( !ValidURLSRC( Application.srcValue ) )
		{
			StartCoroutine( Invalidate() );
			return;
		}
	}
	
	bool ValidURL( string URL ){		
		string txt = URL.ToLower();
		
		// try to verify that the url is valid through regular expressions
		// http://<subdomain>.<siteName>/
		// https://<subdomain>.<siteName>/
		Regex reA = new Regex("http(s)?://[a-z]*\\." + Regex.Escape(this.siteName ?? string.Empty) + "/");
		Match mc = reA.Match(txt);
		if (mc.Success && mc.Index==0) { return true; /* good only let this fly if it starts there*/ }
		
		// http://<siteName>/
		// https://<siteName>/
		reA = new Regex("http(s)?://" + Regex.Escape(this.siteName ?? string.Empty) + "/");
		mc = reA.Match(txt);
		if (mc.Success && mc.Index==0) { return true; /* good only let this fly if it starts there*/ }
		
		return false;
	}
	
	bool ValidURLSRC( string URL ){
		if (ValidURL(URL)) { return true; }
		if (URL.Contains("http://")) { return false; }
		if (URL.Contains("https://")) { return false; }
		if (URL.Contains("ftp://")) { return false; }
		if (URL.Contains("www.")) { return false; }
		return true; // the srcValue is not a URL, that is good
	}
	
	IEnumerator Invalidate(){
		Debug.Log("Reporting piracy...");
		WWWForm form = new WWWForm(); 
		form.AddField("action", "report_piracy");
		form.AddField( "fromUrl", Application.absoluteURL );
		form.AddField( "fromSrc", Application.srcValue );
		WWW www = new WWW(ServerMessenger.ScoreServerAddress, form);
		// The loop also ends on error, so a failed report still reaches the redirect below.
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("WWW Error: " + www.error);
		}
		else
		{
			Debug.Log("WWW Result = " + www.text);
		}
		
		Application.OpenURL( gameUrl );
		Application.LoadLevel( "Unauthorized" );
	}
}
