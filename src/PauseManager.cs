/*
 * Keeps one shared registry of components to switch off while paused. Setting Paused stores the
 * flag and sets each registered MonoBehaviour or Collider's enabled flag to its opposite. Any
 * other component type only logs an error. Components are added through RegisterPauseable and
 * leave the list only when Reset empties it.
 */
using UnityEngine;
using System.Collections.Generic;


public sealed class PauseManager
{
	static readonly PauseManager instance = new PauseManager ();
	private bool paused;
	private List<Component> pausables = new List<Component>();
	
	PauseManager ()
	{
	}

	public bool Paused {
		set { 
			paused = value;

			// A component registered twice is toggled twice, to the same value both times.
			foreach (Component pausable in pausables) {
				if (pausable == null) {
					// These scripts will get destroyed between races and just hang around in this list.
					continue;
				}
				
				if (pausable is MonoBehaviour) {
					(pausable as MonoBehaviour).enabled = !value;
				} else if (pausable is Collider) {
					(pausable as Collider).enabled = !value;
				} else {
					Debug.LogError ("PauseManager could not deactivate script '" + pausable.name + "' of type '" + pausable.GetType().ToString() + "'");
				}
			}
		}
		get { 
			return paused; 
		}
	}
	
	public void RegisterPauseable (Component script)
	{
		pausables.Add (script);
	}
	
	public void Reset ()
	{
		pausables.Clear ();
	}
	
	public static PauseManager Instance {
		get { 
			return instance; 
		}
	}
}
