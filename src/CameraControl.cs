/*
 * Makes the camera chase the racer after each frame's movement, easing toward a point behind and
 * above it and turning to face it, using the Angles preset picked in Awake (the first) or later by
 * ChangeAngle. Nothing moves while the racer is missing or cannot be controlled.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	
	public CameraAngle[] Angles;
	public CameraAngle CurrentAngle;
	public MelonRacer MyMelon;
	
	[System.Serializable]
	public class CameraAngle {
		public float distance;
		public float height;
		public float damping;
		public bool smoothRotation;
		public float rotationDamping;
	}
	
	private void Awake(){
		CurrentAngle = Angles[0];
	}
	
	private void LateUpdate () {
		if(MyMelon != null && MyMelon.CanControl){
			// Position
			Vector3 wantedPosition= MyMelon.transform.TransformPoint(0.0f, CurrentAngle.height, -CurrentAngle.distance);
    		// Each frame the camera closes deltaTime times damping of the remaining gap; at 60 fps
    		// with damping 3 that is a twentieth of the way.
    		transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * CurrentAngle.damping);
			
			// Rotation
			if(CurrentAngle.smoothRotation){
				var newDirection = Quaternion.LookRotation(MyMelon.transform.position-transform.position, MyMelon.transform.up);
    			transform.rotation = Quaternion.Slerp (transform.rotation, newDirection, Time.deltaTime * CurrentAngle.rotationDamping);
			} else {
				transform.LookAt(MyMelon.transform, MyMelon.transform.up);
			}
		}
	}
	
	public void ChangeAngle(int index){
		CurrentAngle = Angles[index];
	}
}
