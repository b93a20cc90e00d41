/*
 * Spins this transform about its local left axis by the distance Target moved since the previous
 * LateUpdate (or since Start) times -SpinFactor, scaled by JumpDampening while Target is off the
 * ground.
 */
using UnityEngine;

public class VelocitySpinner : MonoBehaviour
{
	public float SpinFactor;
	public float JumpDampening;
	public CharacterMotor Target;
    
    private Vector3 lastLocation;
	private float spinSpeed;
    
	void Start()
	{
		lastLocation = Target.transform.position;
	}

    void LateUpdate()
    {
		spinSpeed = (Target.transform.position - lastLocation).magnitude * -SpinFactor;

		if (!Target.IsGrounded())
		{
			spinSpeed *= JumpDampening;
		}
		
        //Rotate the transform by some factor based on Target velocity
        transform.RotateAroundLocal(Vector3.left, spinSpeed);
        
        //Update lastLocation
        lastLocation = Target.transform.position;
    }
}
