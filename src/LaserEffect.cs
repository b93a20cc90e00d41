/*
 * Each frame casts a ray along the object's forward axis and sets the line renderer's second point
 * to the hit distance along local Z, or to 300 on a miss.
 */
using UnityEngine;

public class LaserEffect : MonoBehaviour {
	
	private LineRenderer lr;

	// Use this for initialization
	void Start () {
		lr = GetComponent<LineRenderer>();	
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity)) {
			lr.SetPosition(1, new Vector3(0, 0, hit.distance));
		} else {
			lr.SetPosition(1, new Vector3(0, 0, 300));
		}
	}
}
