/*
 * A trigger that asks the CameraControl to switch to AngleIndex when a collider tagged MainCamera
 * enters it.
 */
using UnityEngine;

public class CameraAngleChange : MonoBehaviour {
	
	public CameraControl Parent;
	public int AngleIndex;
	
	// When this is true, set values using Inspector view.
	public bool Initialize;
	
	// Use this for initialization
	void Start () { 
		// With Initialize set, Parent is looked up once by tag and the flag is cleared; otherwise
		// Parent must already be assigned.
		if (Initialize) { 
			Parent = GameObject.FindWithTag("MainCamera").GetComponent<CameraControl>();
			Initialize = false;
		}
	}
	
	// Run a CameraControl method for changing angle.
	void OnTriggerEnter(Collider other) {
		if (other.tag == "MainCamera") { 
			Parent.ChangeAngle(AngleIndex);
		}
	}
}
