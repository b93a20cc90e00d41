/*
 * Runs the CinematicStep children one after another. Execute gathers them in order by the child
 * names "1", "2" and so on up to the child count, then starts the first. Each step's Finished
 * handler advances currentStep and starts the next step, and after the last step this component
 * raises its own Finished. Skip halts every step, poses the camera at the final step's end and
 * raises Finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CinematicsControl : MonoBehaviour
{
	public event EventHandler Finished;
	
	public void Execute ()
	{
		for (int i = 0; i < transform.childCount; i++) { 
			
			// Order comes from the child names, not the hierarchy, so the children must be named 1
			// through the child count.
			CinematicStep step = transform.FindChild ((i + 1).ToString ()).GetComponent<CinematicStep>();
			steps.Add (step);
		}
		
		steps [0].Finished += HandleStepFinished;
		steps [0].Execute ();
	}

	void HandleStepFinished (object sender, EventArgs e)
	{
		currentStep++;
		
		if (currentStep < steps.Count) {
			steps [currentStep].Finished += HandleStepFinished;
			steps [currentStep].Execute ();
		} else {
			RaiseFinished ();		
		}
	}
	
	void RaiseFinished ()
	{
		if (Finished != null) {
			Finished (this, null);
		}
	}
	
	public void Skip ()
	{	
		for (int i = 0; i < steps.Count; i++) { 
			bool last = i == steps.Count - 1;
			steps [i].Skip (last);
		}
		
		RaiseFinished ();
	}
	
	int currentStep;	
	
	List<CinematicStep> steps = new List<CinematicStep>();
}
