/*
 * Reports named gameplay statistics. Submit always logs the stat name and value, and also forwards
 * them to the page's kongregate.stats.submit function when the Kongregate flag is set, which Game
 * does once the API loads. The one-argument form sends "1".
 */
using UnityEngine;
using System;

public static class Statistics 
{
	public enum StatType
	{
		Loaded,
		NumCrashes,
		MelonsExploded,
		TNTUsed,
		CarrotMissilesUsed,
		ShieldUsed,
		GlueBombUsed,
		BoostUsed,
		ChickensExploded,
		NumRacesCompleted,
		NumFirstPlace,
		BestTimeFarm,
		NumDashesOnRace,
		SuperMelonUsed,
		GatlingSeedGunUsed
	}

	public static bool Kongregate = false;

	public static void Submit (StatType type)
	{
		Submit (type, "1");
	}
	
	public static void Submit (StatType type, string val)
	{	
		if (Kongregate) {
			Application.ExternalCall ("kongregate.stats.submit", Enum.GetName (typeof(StatType), type), val);
		}
		
		Debug.Log ("Stat: " + Enum.GetName (typeof(StatType), type) + " | Value: " + val);
	}
}
