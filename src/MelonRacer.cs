/*
 * Drives one racer. Each frame Update turns the Forward, Turn and Jump inputs into a heading and a
 * move direction for the CharacterMotor, scales its speed cap by boosts and glue slowdown, and
 * plays a rolling sound tied to velocity. Waypoint and lap progress is pushed in from outside
 * through Init, ReachWaypoint and Lap, and CompareTo uses that progress to rank racers. Crashes go
 * through Explode or Disappear to RaiseRespawnNeeded, which pauses the powerup and fires
 * RespawnNeeded once until Respawn clears IsRespawining and puts the racer back at LastWaypoint.
 * Powerups attach via PickUpPowerup and can switch the racer into a floating mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class MelonRacer : Damageable, System.IComparable
{
	/// <summary>
	/// Carries the waypoint just passed to WaypointReached handlers. The event uses the plain
	/// EventHandler signature, so subscribers must cast the args to read WaypointReaced.
	/// </summary>
	public class WaypointReachedEventArgs : System.EventArgs
	{
		public Waypoint WaypointReaced;
		public WaypointReachedEventArgs(Waypoint w)
		{
			WaypointReaced = w;
		}
	}
	
	public string Name;
	public Waypoint NextWaypoint;
	public Waypoint LastWaypoint;
	public int CurrentLap;
	/// <summary>
	/// -1 means not finished yet; CompareTo treats any other value as a finishing place, where
	/// smaller ranks first.
	/// </summary>
	public int FinishedPlace = -1;
	/// <summary>
	/// Sized to RaceManager.NumberOfLaps in Init; Lap fills one slot per completed lap.
	/// </summary>
	public float[] LapTimes;
	public RaceManager RaceManager;
	
	public CharacterMotor Motor;
	public CharacterController Controller;
	
	/// <summary>
	/// Update clamps this to 0..1 as a multiplier on the speed cap, and only a positive value
	/// produces forward motion.
	/// </summary>
	public float Forward;
	/// <summary>
	/// Added to the yaw target each frame, with its magnitude capped at MaxTurn.
	/// </summary>
	public float Turn;
	public float MaxTurn;
	public bool Jump;
	
	public bool CanControl = true;
	
	public List<AudioClip> RollingSounds = new List<AudioClip>();
	
	public bool IsRespawining;
	public GameObject DisappearCloudPrefab;
	
	public ChunksControl ChunksControl;
	public float Mass;
	
	public GameObject MyMesh;
	public GameObject MyFace;
	
	public Powerup CurrentPowerup;
	public float SpeedBoost;
	public float PowerupSpeedBoost;
	public float PowerupAccelerationBoost;
	/// <summary>
	/// Captured from the motor in Start so Update rebuilds the speed cap from the base each frame
	/// instead of compounding boosts.
	/// </summary>
	float originalMaxSpeed;
	float originalAcceleration;
	
	/// <summary>
	/// Set by Float and cleared by Unfloat; while set, Update pins the height and does not pass
	/// jump input.
	/// </summary>
	bool isFloating;
	
	AudioSource rollingAudio;
	float lastTime;
	
	Quaternion newRot = Quaternion.identity; 
	
	/// <summary>
	/// Positions recorded at each Respawn, drawn as gizmos.
	/// </summary>
	List<Vector3> crashPoints = new List<Vector3>();
	
	Vector3 directionVector;
	/// <summary>
	/// Holds one glue area at a time; ApplyGooping ignores other areas while this is set.
	/// </summary>
	GlueAreaEffect goopedBy;
	
	public event System.EventHandler WaypointReached;
	public event System.EventHandler LapCompleted;
	public event System.EventHandler RespawnNeeded;
	public event System.EventHandler Respawned;
	public event System.EventHandler PowerupPickedUp;
	
	/// <summary>
	/// Orders racers leader first: finished before unfinished and by finish place, then higher
	/// CurrentLap, then higher NextWaypoint number, then shorter distance to NextWaypoint. For
	/// example, two racers on lap 2 both heading to waypoint 5, at 12 and 30 units away, give -1
	/// for the nearer one. Objects that are not racers compare as equal.
	/// </summary>
	int System.IComparable.CompareTo(object obj)
	{
		// Reject self
		if (obj == this)
		{
			return 0;
		}
		
		MelonRacer other = obj as MelonRacer;
		
		if (other == null)
		{
			return 0;
		}
		
		if (FinishedPlace != -1 && other.FinishedPlace == -1)
		{
			return -1;
		}
		
		if (FinishedPlace == -1 && other.FinishedPlace != -1)
		{
			return 1;
		}
		
		if (FinishedPlace != -1 && other.FinishedPlace != -1)
		{
			if (FinishedPlace < other.FinishedPlace)
			{
				return -1;
			}
			
			return 1;
		}
		
		// Check laps
		if (other.CurrentLap > CurrentLap)
		{
			return 1;
		}
		else if (other.CurrentLap < CurrentLap)
		{
			return -1;
		}
		
		// Check waypoint numbers
		if (other.NextWaypoint.Number > NextWaypoint.Number)
		{
			return 1;
		}
		else if (other.NextWaypoint.Number < NextWaypoint.Number)
		{
			return -1;
		}
		
		// Check distances
		float otherDist = other.NextWaypoint.ClosestDistance(other.transform.position);
		float myDist = NextWaypoint.ClosestDistance(transform.position);
		if (otherDist < myDist)
		{
			return 1;
		}
		else if (otherDist > myDist)
		{
			return -1;
		}
		
		return 0;
	}
	
	public bool HasPowerup
	{
		get 
		{ 
			return CurrentPowerup != null; 
		}
	}

	/// <summary>
	/// Registers the racer, its controller and its motor with the pause manager, caches the motor's
	/// base speed and acceleration, and takes the second AudioSource on the object as the rolling
	/// sound, so the object needs at least two.
	/// </summary>
	void Start () 
	{
		PauseManager.Instance.RegisterPauseable(this);
		
		PauseManager.Instance.RegisterPauseable(GetComponent<CharacterController>());
		PauseManager.Instance.RegisterPauseable(GetComponent<CharacterMotor>());
			

		lastTime = Time.time;
		
		Motor = GetComponent<CharacterMotor>();
		Controller = GetComponent<CharacterController>();
		MyMesh = transform.FindChild("melon_mesh").gameObject;
		MyFace = transform.FindChild("melon_face").gameObject;
		
		originalMaxSpeed = Motor.movement.maxForwardSpeed;
		originalAcceleration = Motor.movement.maxGroundAcceleration;
		
		AudioSource[] sources = GetComponents<AudioSource>();
		rollingAudio = sources[1];
		if(RollingSounds.Count > 0)
		{
			rollingAudio.clip = RollingSounds[0];	
		}
	}
	
	/// <summary>
	/// Must run after RaceManager is assigned, since it sizes LapTimes from it. Both waypoint
	/// fields start at the first waypoint, so a respawn before any waypoint is reached returns
	/// there.
	/// </summary>
	public void Init(Waypoint firstWaypoint)
	{
		LapTimes = new float[RaceManager.NumberOfLaps];
		
		NextWaypoint = firstWaypoint;
		LastWaypoint = firstWaypoint;
	}
	
	void Update () 
	{
		if(CanControl)
		{
			Vector3 mv = Vector3.zero; // relative vector
			
			// input
			// relative movement vector
			if (Forward > 0)
			{
				mv = Vector3.forward;
			}
			
			// Speed cap = (base + SpeedBoost + PowerupSpeedBoost) * clamped Forward * glue factor;
			// e.g. base 10, boosts 2 and 0, Forward 0.5 and a 0.5 slow factor give 3.
			Motor.movement.maxForwardSpeed = (originalMaxSpeed + SpeedBoost + PowerupSpeedBoost) * Mathf.Clamp(Forward, 0, 1) * (goopedBy != null ? goopedBy.SlowFactor : 1);
			Motor.movement.maxGroundAcceleration = originalAcceleration + PowerupAccelerationBoost;
			
			
			float turnAngle = Turn;
			// Caps the per-frame yaw change at MaxTurn while keeping Turn's sign: Turn -40 with
			// MaxTurn 15 gives -15.
			if (Mathf.Abs(turnAngle) > MaxTurn)
			{
				turnAngle = MaxTurn;
				if( Turn < 0)
				{
					turnAngle *= -1;
				}
			}
			
			newRot = Quaternion.Euler(
				new Vector3(
					transform.rotation.eulerAngles.x, 
					transform.rotation.eulerAngles.y + turnAngle, 
					transform.rotation.eulerAngles.z)
				);
			
			// Eases toward the target yaw instead of snapping; 10 * deltaTime sets how much of the
			// gap closes this frame.
			transform.rotation = Quaternion.Slerp(transform.rotation, newRot, 10 * Time.deltaTime);
			
			// Turns local forward into a world direction along the current heading; it is zero
			// when Forward is not positive.
			Motor.inputMoveDirection = transform.rotation * mv;
			
			if (isFloating == false)
			{
				Motor.inputJump = Jump;
			}
			else
			{
				// While floating, height is forced to -0.2 every frame.
				Vector3 newPos = transform.position;
				newPos.y = -0.2f;
				transform.position = newPos;
			}
		}
		else
		{
			// Without control the motor gets a zero move direction.
			Motor.inputMoveDirection = transform.rotation * Vector3.zero;
		}
		
		// Play rolling sound when moving
		if (Motor.movement.velocity.magnitude > 0 && Motor.IsGrounded())
		{
			if (rollingAudio.isPlaying == false)
			{
				rollingAudio.Play();
			}
			
			// Volume is speed over base max speed times 0.75, halved for non-player racers; e.g.
			// speed 5 with base 10 gives 0.375, or 0.1875 for others.
			rollingAudio.volume = (Motor.movement.velocity.magnitude / originalMaxSpeed) * 0.75f;
			if (tag != "Player")
			{
				rollingAudio.volume *= 0.5f;
			}
			// Pitch rises to 1.5 whenever any turn input is held.
			rollingAudio.pitch = (Turn  != 0 ? 1.5f : 1);
			


		}
		else
		{
			rollingAudio.Stop();
		}
	}
	
	/// <summary>
	/// soundIndex must be within RollingSounds.
	/// </summary>
	public void ChangeRollingSound(int soundIndex)
	{
		rollingAudio.clip = RollingSounds[soundIndex];
	}
	
	/// <summary>
	/// Only when not already gooped, this scales both the current speed cap and the current
	/// velocity by the area's SlowFactor. Update also applies the factor each frame while goopedBy
	/// is set.
	/// </summary>
	public void ApplyGooping(GlueAreaEffect area)
	{
		if(goopedBy == null)
		{
			goopedBy = area;
			Motor.movement.maxForwardSpeed *= goopedBy.SlowFactor;
			Vector3 oldV = Motor.movement.velocity;
			
			Motor.SetVelocity(oldV * goopedBy.SlowFactor);
		}
	}
	
	/// <summary>
	/// Only the area that gooped the racer can clear it, so leaving a second, overlapping area has
	/// no effect.
	/// </summary>
	public void RemoveGooping(GlueAreaEffect area)
	{
		if(goopedBy == area)
		{
			Motor.movement.maxForwardSpeed /= goopedBy.SlowFactor;
			goopedBy = null;
		}
	}
	
	void OnDrawGizmos()
	{
		foreach(Vector3 v in crashPoints)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(v, 3);
		}
	}

	/// <summary>
	/// The passed waypoint becomes the respawn point, and its successor becomes the target that
	/// CompareTo measures against.
	/// </summary>
	public void ReachWaypoint(Waypoint w)
	{
		LastWaypoint = w;
		NextWaypoint = w.NextWaypoint;
		
		OnWaypointReached(w);
	}
	
	void OnWaypointReached(Waypoint w)
	{
		System.EventHandler handler = WaypointReached;
		if (handler != null)
		{
			WaypointReached(this, new MelonRacer.WaypointReachedEventArgs(w));
		}
	}
	
	/// <summary>
	/// The first call, from lap 0, only starts the timer; each later call stores the time since the
	/// previous call in slot CurrentLap-1. E.g. calls at 5s and 65s store 60 in LapTimes[0]. With
	/// NumberOfLaps slots, at most NumberOfLaps+1 calls stay in range.
	/// </summary>
	public void Lap()
	{
		if (CurrentLap > 0)
		{
			LapTimes[CurrentLap - 1] = Time.time - lastTime;
		}
		lastTime = Time.time;
		CurrentLap++;
		OnLapCompleted();
	}
	
	void OnLapCompleted()
	{
		System.EventHandler handler = LapCompleted;
		if (handler != null) 
		{
			LapCompleted(this, null);
		}
	}
	
	/// <summary>
	/// A trigger on layer 10 counts as an obstacle: the obstacle is sent MelonCollision, and the
	/// racer takes 1000 damage through Damageable.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		// Hit an obstacle
		if (other.gameObject.layer == 10)
		{
			if(tag == "Player")
			{
				Statistics.Submit(Statistics.StatType.NumCrashes);
			}
			
			other.gameObject.SendMessage("MelonCollision", SendMessageOptions.DontRequireReceiver);
			TakeDamage(1000);
		}
	}
	
	/// <summary>
	/// Requests a respawn without exploding, leaving a cloud effect at the current position.
	/// </summary>
	public void Disappear()
	{
		if(tag == "Player")
		{
			Statistics.Submit(Statistics.StatType.NumCrashes);
		}
		
		Instantiate(DisappearCloudPrefab, transform.position, Quaternion.identity);
		RaiseRespawnNeeded();
	}
	
	/// <summary>
	/// Spawns chunks scaled by the racer's own scale and moving at half the racer's velocity, then
	/// requests a respawn.
	/// </summary>
	public  override void Explode ()
	{
		ChunksControl chunks = Instantiate(ChunksControl, transform.position, transform.rotation) as ChunksControl;
		chunks.transform.localScale = new Vector3(chunks.transform.localScale.x * transform.localScale.x,
			chunks.transform.localScale.y * transform.localScale.y,
			chunks.transform.localScale.z * transform.localScale.z);
		
		chunks.myStartingVelocity = Motor.movement.velocity*0.5f;	RaiseRespawnNeeded();
	}
	
	/// <summary>
	/// Hides and stops the racer; Respawn reverses each of these steps.
	/// </summary>
	public void Deactivate()
	{
		MyMesh.SetActive(false);
		MyFace.SetActive(false);
		gameObject.SetActive(false);
		Motor.SetVelocity(Vector3.zero);
		CanControl = false;
	}
	
	/// <summary>
	/// Fires Respawned before anything moves, then places the racer at LastWaypoint's respawn point
	/// facing that waypoint. It then restores scale, visibility, control and hit points, and clears
	/// IsRespawining so the next crash can raise RespawnNeeded again.
	/// </summary>
	public void Respawn()
	{
		RaiseRespawned();
		crashPoints.Add(transform.position);
		
		Vector3 p = LastWaypoint.GetRespawnPoint();
		
		transform.localScale = Vector3.one;
		transform.position = p; 
		transform.LookAt(LastWaypoint.transform);
		Quaternion angle = transform.rotation;
		// Zeroing the x and z quaternion components leaves only a rotation about the vertical
		// axis, so the tilt from LookAt is dropped.
		angle.x = 0;
		angle.z = 0;
		transform.rotation = angle;
		
		if (gameObject.tag == "Player")
		{
			// Only the player's camera jumps to the waypoint's camera point.
			Camera.main.transform.position = LastWaypoint.GetCameraPoint();	
		}
		
		gameObject.SetActive(true);
		MyMesh.SetActive(true);
		MyFace.SetActive(true);
		CanControl = true;
		
		
		HitPoints = StartingHitPoints;
		
		IsRespawining = false;
	}
	
	/// <summary>
	/// Pauses the current powerup on every call, but fires RespawnNeeded only when a handler exists
	/// and no respawn is pending. IsRespawining stays true until Respawn, so repeated crashes
	/// before then raise one event.
	/// </summary>
	void RaiseRespawnNeeded()
	{
		if (CurrentPowerup != null) 
		{
			CurrentPowerup.Pause();
		}
		System.EventHandler handler = RespawnNeeded;
		if (handler != null) 
		{
			if (IsRespawining == false) 
			{
				IsRespawining = true;
				RespawnNeeded(this, null);
			}
		}
	}
	
	void RaiseRespawned()
	{
		System.EventHandler handler = Respawned;
		if (handler != null) 
		{
			Respawned(this, null);
		}
	}
	
	/// <summary>
	/// A racer holds one powerup: the old one is expired, so its cleanup runs and it is destroyed,
	/// before the new one is stored.
	/// </summary>
	public void PickUpPowerup(Powerup p)
	{
		if (CurrentPowerup != null)
		{
			CurrentPowerup.Expire();
		}
		
		CurrentPowerup = p;
		RaisePowerupPickedUp();
	}
	
	public void ActivatePowerup()
	{
		if (CurrentPowerup != null)
		{
			CurrentPowerup.Activate();
		}
	}
	
	void RaisePowerupPickedUp()
	{
		System.EventHandler handler = PowerupPickedUp;
		if (handler != null) 
		{
			PowerupPickedUp(this, null);
		}
	}
	
	/// <summary>
	/// Lets the motor steer in the air at ground acceleration with gravity off; repeated calls do
	/// nothing. Unfloat sets fixed values (0 and 20) instead of the ones in place before Float.
	/// </summary>
	public void Float()
	{
		if(isFloating == false)
		{
			isFloating = true;
			
			Motor.movement.maxAirAcceleration = Motor.movement.maxGroundAcceleration;
			Motor.movement.gravity = 0;
		}
	}
	
	public void Unfloat()
	{
		if (isFloating)
		{
			isFloating = false;
			
			Motor.movement.maxAirAcceleration = 0;
			Motor.movement.gravity = 20;
		}
	}
}
