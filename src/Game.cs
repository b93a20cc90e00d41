/*
 * On start, asks the hosting web page through JavaScript to initialise its stats API, passing
 * 'Game' and the callback name. OnKongregateAPILoaded acts only on its first call: it sets
 * Statistics.Kongregate and submits a Loaded stat.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
	public static string Version = "1.17";
	private bool kongregateLoaded;

	// Use this for initialization
	void Start ()
	{
		if (!kongregateLoaded) {
       		Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){ "+
          		"kongregateUnitySupport.initAPI('Game', 'OnKongregateAPILoaded');"+
        		"};");
		}
	}
	
	public void OnKongregateAPILoaded (string userInfo)
	{    
		if (!kongregateLoaded) {
			kongregateLoaded = true;
			Statistics.Kongregate = true;
			Statistics.Submit (Statistics.StatType.Loaded);
		}
	}
}
