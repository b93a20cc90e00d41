/*
 * On Start, a coroutine waits Lifespan seconds and then destroys the whole GameObject, not only
 * this component.
 */
using UnityEngine;
using System.Collections;

// Attach this to an object that self-destructs after some time.
public class TimedDestruction : MonoBehaviour {
	
	// The seconds before this object's gameObject is destroyed.
	public float Lifespan;
	
	// Use this for initialization
	void Start () {
		StartCoroutine("Expire");
	}
	
	// Waits the specified time before destroying this object's gameObject.
	IEnumerator Expire() {
		// WaitForSeconds counts scaled time, so a time scale of zero holds off the destruction.
		yield return new WaitForSeconds(Lifespan);
		Destroy(gameObject);
	}
}
