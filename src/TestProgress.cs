/*
 * Animates a BuildCircleMesh from a counter that rises 30 per second and wraps once it passes 380.
 */
using UnityEngine;

public class TestProgress : MonoBehaviour {

	public BuildCircleMesh circle;
	float prog;

	public bool startAngleInsteadOfEndAngle;
	public bool bothAngles;

	// Update is called once per frame
	void Update() {
		prog += Time.deltaTime * 30;
		if (prog > 380) { 
			prog = 0;
		}

		if (startAngleInsteadOfEndAngle) {
			circle.startAngle = prog;
		} else if (bothAngles) {
			float prog2 = prog;
			// Past 180 the value folds back; for example, prog 250 gives 110, so the start angle
			// is 110 and the end angle is 250.
			if (prog2 > 180) {
				prog2 = 360 - prog;
			}
			circle.startAngle = prog2;
			circle.endAngle = 360 - prog2;
		} else { 
			circle.endAngle = prog;
		}
	}
}
