/*
 * Turns player input into driving commands for MyMelon each frame while the race is running. On
 * phones, lower-half touches steer with a strength set by their distance from the screen centre,
 * and a button toggles continuous powerup use. On desktop, the arrow keys, Space and Shift do the
 * same jobs. Init hooks the racer's events: they reset the powerup toggle and refresh the nearest
 * waypoint point drawn as a gizmo.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	public MelonRacer MyMelon;

	private Button leftButton;
	private Button rightButton;
	private Button stopButton;
	private Button powerupButton;

	private Vector3 goToPoint;
	/// <summary>
	/// Maps each measured distance to its point; the distances are also kept in a list so they can
	/// be sorted.
	/// </summary>
	private Dictionary<float, Vector3> waypointCheckers;
	private List<float> waypointCheckersDistances;
	private float nextAutoTurnTime;
	private float autoTurnInterval = 1.5f;
	private int powerupUseInterval = 30;

	private bool turnedLastTurn;
	private bool usingPowerup;
	private bool powerupButton_lastFrame = false;
	private int nextPowerupUseFrame;

	private float screenHalfWidth;
	private float screenHalfHeight;

	void Start()
	{
		PauseManager.Instance.RegisterPauseable(this);

		screenHalfWidth = Screen.width / 2f;
		screenHalfHeight = Screen.height / 2f;
	}

	/// <summary>
	/// Must be called before Update runs on a phone, since the mobile branch reads these buttons
	/// directly.
	/// </summary>
	public void RegisterButtonControls(Button left, Button right, Button stop, Button powerup)
	{
		leftButton = left;
		rightButton = right;
		stopButton = stop;
		powerupButton = powerup;
	}
	
	/// <summary>
	/// MyMelon must already have a NextWaypoint, because the nearest point is computed right away.
	/// </summary>
	public void Init()
	{
		MyMelon.RespawnNeeded += MyMelon_RespawnNeeded;
		MyMelon.PowerupPickedUp += MyMelon_PowerupPickedUp;
		MyMelon.WaypointReached += MyMelon_WaypointReached;
		RecomputeGoToPoint();
	}
	
	void Update()
	{
		if (Globals.State == Globals.RaceState.Started)
		{
			if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
			{
				// Toggles only on the frame the button goes from untouched to touched, so holding
				// it does not flip the state every frame.
				if (powerupButton.Touching && !powerupButton_lastFrame)
				{
					usingPowerup = !usingPowerup;
				}
				
				if (usingPowerup)
				{
					MyMelon.ActivatePowerup();
				}
	
				MyMelon.Forward = 1.0f;
	
				bool left = false;
				bool right = false;
				float pressure = 0;
				foreach (Touch t in Input.touches)
				{
					// Only touches in the lower half of the screen steer, and only while they are
					// moving or held still.
					if (t.position.y < screenHalfHeight)
					{
						if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
						{
							if (t.position.x < screenHalfWidth)
							{
								left = true;
								// Signed offset from the centre, scaled by 1.2: on a
								// 1000-pixel-wide screen a touch at x=250 gives (250-500)/500*1.2
								// = -0.6.
								pressure = (t.position.x - screenHalfWidth) / screenHalfWidth;
								pressure *= 1.2f;
							}
							else
							{
								right = true;
								pressure = (t.position.x - screenHalfWidth) / screenHalfWidth;
								pressure *= 1.2f;
							}
						}
					}
					else
					{
						MyMelon.Forward = 1.0f;
					}
					
					if (leftButton.Touching && rightButton.Touching) MyMelon.Turn = 0;
					else if (leftButton.Touching) MyMelon.Turn = MyMelon.MaxTurn * -1;
					else if (rightButton.Touching) MyMelon.Turn = MyMelon.MaxTurn;
					else MyMelon.Turn = 0;
				}
	
				// A held steering button keeps the turn it set above. Otherwise steers only when
				// exactly one side is pressed, using the pressure of the last qualifying touch; both
				// sides or none drives straight.
				bool buttonSteering = leftButton.Touching || rightButton.Touching;
				if (!buttonSteering && ((left && !right) || (right && !left)))
				{
					MyMelon.Turn = pressure * MyMelon.MaxTurn;
				}
				else if (!buttonSteering)
				{
					MyMelon.Turn = 0;
				}
	
				powerupButton_lastFrame = powerupButton.Touching;
			}
			else
			{
				if (!Input.GetKey(KeyCode.Space))
				{
					// Without Space the throttle drops by 0.1 per frame until it is no longer
					// positive, so from 1.0 it coasts down over about ten frames.
					if (MyMelon.Forward > 0) MyMelon.Forward -= 0.1f;
				}
				else MyMelon.Forward = 1.0f;
				
				if (Input.GetKey(KeyCode.LeftArrow)) MyMelon.Turn = MyMelon.MaxTurn * -1;
				else if (Input.GetKey(KeyCode.RightArrow)) MyMelon.Turn = MyMelon.MaxTurn;
				else MyMelon.Turn = 0;
	
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) MyMelon.ActivatePowerup();
			}
		}
	}

	/// <summary>
	/// Picks whichever of the next waypoint and its left and right checker points lies closest to
	/// this object.
	/// </summary>
	private void RecomputeGoToPoint()
	{
		waypointCheckers = new Dictionary<float, Vector3>();
		waypointCheckersDistances = new List<float>();

		float distance = Vector3.Distance(transform.position, MyMelon.NextWaypoint.transform.position);
		waypointCheckers.Add(distance, MyMelon.NextWaypoint.transform.position);
		waypointCheckersDistances.Add(distance);

		foreach (Vector3 v in MyMelon.NextWaypoint.LeftDistanceCheckers)
		{
			distance = Vector3.Distance(transform.position, v);
			while (waypointCheckers.ContainsKey(distance)) distance += 0.000001f;
			waypointCheckers.Add(distance, v);
			waypointCheckersDistances.Add(distance);
		}
		foreach (Vector3 v in MyMelon.NextWaypoint.RightDistanceCheckers)
		{
			distance = Vector3.Distance(transform.position, v);
			while (waypointCheckers.ContainsKey(distance)) distance += 0.000001f;
			waypointCheckers.Add(distance, v);
			waypointCheckersDistances.Add(distance);
		}

		waypointCheckersDistances.Sort();

		foreach (float d in waypointCheckersDistances)
		{
			goToPoint = waypointCheckers[d];
			break;
		}
	}

	void MyMelon_WaypointReached (object sender, System.EventArgs e)
	{
		RecomputeGoToPoint();
	}

	void MyMelon_PowerupPickedUp(object sender, System.EventArgs e)
	{
		//Register for CurrentPowerup Expired so I can register my button press last frame is true
		MyMelon.CurrentPowerup.Expired += MyMelon_CurrentPowerupExpired;
	}

	/// <summary>
	/// Setting the last-frame flag stops a finger still on the button from toggling the powerup
	/// back on in the next Update.
	/// </summary>
	void MyMelon_CurrentPowerupExpired(object sender, System.EventArgs e)
	{
		usingPowerup = false;
		powerupButton_lastFrame = true;
	}

	void MyMelon_RespawnNeeded(object sender, System.EventArgs e)
	{
		usingPowerup = false;
		powerupButton_lastFrame = true;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(goToPoint, 0.7f);
		Gizmos.DrawLine(transform.position, goToPoint);
	}
}
