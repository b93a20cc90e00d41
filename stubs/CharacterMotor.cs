// Stand-in of the engine's standard-assets character motor, not the motor itself: it steers the velocity
// toward the input direction at the allowed acceleration, applies gravity and moves its CharacterController.
using UnityEngine;

[System.Serializable]
public class CharacterMotorMovement
{
	public float maxForwardSpeed = 10f;
	public float maxGroundAcceleration = 30f;
	public float maxAirAcceleration = 20f;
	public float gravity = 10f;
	[System.NonSerialized] public Vector3 velocity;
}

[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	public CharacterMotorMovement movement = new CharacterMotorMovement();
	[System.NonSerialized] public Vector3 inputMoveDirection = Vector3.zero;
	// Kept only: no script of the game makes its racers jump.
	[System.NonSerialized] public bool inputJump;
	[System.NonSerialized] bool grounded;

	void Update()
	{
		float dt = Time.deltaTime;
		Vector3 v = movement.velocity;
		Vector3 change = inputMoveDirection * movement.maxForwardSpeed - new Vector3(v.x, 0, v.z);
		change.y = 0;
		float maxChange = (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * dt;
		if (change.magnitude > maxChange) change = change * (maxChange / change.magnitude);
		// While grounded the vertical velocity is zero, so gravity is only a small push that keeps it down.
		v = new Vector3(v.x + change.x, v.y - movement.gravity * dt, v.z + change.z);
		CharacterController controller = GetComponent<CharacterController>();
		controller.Move(v * dt);
		grounded = controller.isGrounded;
		if (grounded) v.y = 0;
		movement.velocity = v;
	}

	public bool IsGrounded() { return grounded; }

	public void SetVelocity(Vector3 velocity) { movement.velocity = velocity; }
}
