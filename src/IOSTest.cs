using UnityEngine;

public class IOSTest : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		Vector3 rotation = Vector3.zero;
	
		rotation.x = -Input.acceleration.y;
		rotation.z = Input.acceleration.x;
		
		transform.Rotate (rotation*2f);
	}
}
