/*
 * Quits the application on any frame where the Escape key is held.
 */
using UnityEngine;

public class ApplicationControl : MonoBehaviour{

	void Update(){
		if( Input.GetKey( "escape" ) ){
			Application.Quit();
		}
	}
}
