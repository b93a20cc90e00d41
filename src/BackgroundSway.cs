/*
 * Drifts the object slowly around a square. Every five seconds the direction steps through right,
 * up, left and down, then back to right. Each frame moves the position by a deltaTime share of a
 * 0.01-unit step that way.
 */
using UnityEngine;

public class BackgroundSway : MonoBehaviour {
	
	// Change direction every changeInterval seconds.
	private float changeInterval = 5.0f;
	private int direction = 1;
	
	// Use this for initialization
	void Start () {
		// The first call comes at time zero and moves direction from 1 to 2, so the first drift is
		// upward.
		InvokeRepeating("ChangeDirection", 0.0f, changeInterval);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 dir = Vector3.zero;
		if (direction == 1) 
			dir = new Vector3(0.01f, 0, 0);
		else if (direction == 2)
			dir = new Vector3(0, 0.01f, 0);
		else if (direction == 3)
			dir = new Vector3(-0.01f, 0, 0);
		else if (direction == 4)
			dir = new Vector3(0, -0.01f, 0);
		// Lerping toward position + dir by deltaTime moves dir times deltaTime, which is about
		// 0.01 units per second.
		transform.position = Vector3.Lerp(transform.position, transform.position + dir, Time.deltaTime);
		
	}
	
	void ChangeDirection() {
		if (direction == 4)
			direction = 1;
		else 
			direction ++;
	}
}
