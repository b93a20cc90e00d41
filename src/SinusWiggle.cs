/*
 * While animate is set, swings the Y rotation between minus and plus multiplier degrees and zeroes
 * X and Z rotation.
 */
using UnityEngine;

public class SinusWiggle : MonoBehaviour {
	
	public bool animate;
	public float multiplier = 5.0f;
	public float timeFactor = 0.5f;
	
	// Update is called once per frame
	void Update () {
		if (animate) {
			transform.eulerAngles = new Vector3(0, (Mathf.Sin(Time.time * timeFactor)) * multiplier, 0);
		}
	}
}
