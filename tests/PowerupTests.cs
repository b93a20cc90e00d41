// Powerups and combat (jobs 17 to 25) in the example's race level, with what a host lays beside it: the
// racers on the melon layer (12), the ground on layer 8, a "Level" of powerup prefabs, PowerupHolders.
using System;
using UnityEngine;
using Xunit;

public class PowerupTests : IDisposable
{
	/// <summary>
	/// One frame's time step, the length passed to Host.Step throughout.
	/// </summary>
	const float F = TestLevel.Frame;
	RaceManager race;
	MelonRacer player;

	/// <summary>
	/// Start switches Kongregate statistics on for the Stat checks, which read Host.PageCalls.
	/// xUnit disposes each test's instance after the test, so the flag goes back off after every
	/// test.
	/// </summary>
	public void Dispose() { Statistics.Kongregate = false; }

	// The started race, with the other racers parked far off the track.
	void Start()
	{
		race = TestLevel.StartRace(Globals.Melon.Oscar);
		player = race.playerRacer;
		Statistics.Kongregate = true;
		GameObject.Find("Ground").layer = 8;
		foreach (MelonRacer r in race.Racers)
		{
			r.gameObject.layer = 12;
			// Each parked racer gets its own z from its index in Racers, so no two of them
			// overlap. For example, index 2 sits at (-80, 1, 20). The player stays where the race
			// put it.
			if (r != player) r.transform.position = new Vector3(-80, 1, 10 * race.Racers.IndexOf(r));
		}
	}

	// The Level holding the powerup prefabs, handed out in turn to the holders.
	void Level(params Powerup[] powerups)
	{
		GameObject level = RaceLevel.Make("Level", null);
		// The order given here matters. In the Glue and Super Melon tests, the second Give gets
		// the second prefab, a Shield for the other racer.
		level.AddComponent<Level>().Powerups = Array.ConvertAll(powerups, p => p.gameObject);
		level.SetActive(true);
	}

	PowerupHolder Holder(Vector3 at, float delay)
	{
		GameObject go = RaceLevel.Make("Holder", null);
		go.transform.position = at;
		// The Pop clip lets the first test see, through PlayedClips, that a sound played on
		// pickup.
		go.AddComponent<AudioSource>().clip = Clip("Pop");
		PowerupHolder holder = go.AddComponent<PowerupHolder>();
		holder.RespawnDelay = delay;
		go.SetActive(true);
		return holder;
	}

	// A holder put on the racer spawns the Level's next powerup there, and the racer picks it up; the
	// powerup has run a frame.
	T Give<T>(MelonRacer racer) where T : Powerup
	{
		// A 100 s respawn delay keeps this holder from refilling while the test runs.
		Holder(racer.transform.position, 100);
		Host.Step(F);
		Host.Step(F);
		// The cast throws if the racer holds a different powerup, which happens when the Level's
		// next prefab in turn is not a T.
		return (T)racer.CurrentPowerup;
	}

	MelonRacer Racer(string name, Vector3 at)
	{
		// Racers are looked up by object name, which is how the tests reach Melonie and Gary.
		MelonRacer racer = GameObject.Find(name).GetComponent<MelonRacer>();
		racer.transform.position = at;
		return racer;
	}

	Vector3 Ahead(float distance, float right = 0)
	{
		// Offsets follow the player's current facing. Ahead(4, 3) is 4 m in front and 3 m to the
		// right, and a negative distance lies behind.
		return player.transform.position + player.transform.forward * distance + player.transform.right * right;
	}

	static Chicken Chicken(Vector3 at)
	{
		GameObject go = RaceLevel.Make("Chicken", null);
		go.layer = 10;
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.SetActive(true);
		// The Chicken script is added after activation. Tests compare the returned reference with
		// null to see that the chicken was destroyed.
		return go.AddComponent<Chicken>();
	}

	static float Speed(MelonRacer racer) { return racer.Motor.movement.velocity.magnitude; }
	static AudioClip Clip(string name) { return new AudioClip(name, 0.5f); }
	/// <summary>
	/// Matches only the exact page call that submits that statistic with a count of 1.
	/// </summary>
	static bool Stat(string name) { return Host.PageCalls.Contains("ExternalCall: kongregate.stats.submit(" + name + ", 1)"); }
	static bool Gone(string name) { return GameObject.Find(name) == null; }

	static GameObject Thing(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// Without a parent the object is made a prefab through Host.MakePrefab. With a parent it
		// stays a plain child of that object.
		if (parent == null) return Host.MakePrefab(go);
		go.transform.parent = parent;
		return go;
	}

	// A prefab with a box collider (a trigger, or a body's), a rigidbody (kinematic for a trigger) if asked,
	// and the script.
	static T Prefab<T>(string name, bool trigger, bool body, float size = 1) where T : Component
	{
		GameObject go = Thing(name);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = trigger;
		box.size = Vector3.one * size;
		// A Rigidbody is added only when body is asked for. It is kinematic for triggers and
		// non-kinematic for solid bodies such as the thrown dynamite and glue bomb.
		if (body) go.AddComponent<Rigidbody>().isKinematic = trigger;
		return go.AddComponent<T>();
	}

	static Shield ShieldPrefab(float energy)
	{
		Shield shield = Pickup<Shield>(energy);
		shield.ShieldPrefab = Thing("Bubble");
		shield.ShieldStartSound = Clip("ShieldUp");
		shield.ShieldLoopSound = Clip("Hum");
		return shield;
	}

	static CarrotMissile CarrotPrefab()
	{
		CarrotMissileProjectile missile = Prefab<CarrotMissileProjectile>("Carrot", true, true, 0.5f);
		missile.ExplosionPrefab = Thing("Boom");
		missile.PoofPrefab = Thing("Poof");
		missile.TargetDistance = 20;
		missile.Velocity = 5;
		missile.MaxVelocity = 30;
		missile.RotationDamping = 5;
		missile.LifeSpan = 1.5f;
		CarrotMissile carrot = Pickup<CarrotMissile>(0);
		carrot.CarrotMissileProjectilePrefab = missile.gameObject;
		carrot.Damage = 150;
		return carrot;
	}

	static SuperMelon SuperPrefab()
	{
		GameObject lasers = Thing("Lasers");
		LaserBeamEffect effect = lasers.AddComponent<LaserBeamEffect>();
		effect.Beam1 = Thing("Beam1", lasers.transform).AddComponent<LineRenderer>();
		effect.Beam2 = Thing("Beam2", lasers.transform).AddComponent<LineRenderer>();
		effect.Flash1 = Thing("Flash1", lasers.transform).transform;
		effect.Flash2 = Thing("Flash2", lasers.transform).transform;
		SuperMelon super = Pickup<SuperMelon>(2);
		super.LaserEffectPrefab = lasers;
		super.OutfitPrefab = Thing("Outfit");
		Thing("Cape", super.OutfitPrefab.transform);
		super.FlashPrefab = Thing("Sparkle");
		super.PoofPrefab = Thing("Poof");
		super.LaserDistance = 20;
		super.ActivateSound = Clip("Super");
		super.EndSound = Clip("Ends");
		return super;
	}

	static T Pickup<T>(float energy) where T : Powerup
	{
		// Powerups are 2-unit trigger boxes named after their type, so the holders' copies appear
		// with names like Boost(Clone).
		T p = Prefab<T>(typeof(T).Name, true, false, 2);
		p.MaxEnergy = energy;
		return p;
	}

	[Fact]
	public void HoldersSpawnTheLevelsPowerupsInTurnAndARacerThatTouchesOneHoldsIt()
	{
		Start();
		Boost boost = Pickup<Boost>(1);
		boost.FlamePrefab = Thing("Flame");
		Level(boost, ShieldPrefab(1));
		// The holder 4 m ahead gets the Boost and the one 20 m to the side gets the Shield, the
		// Level's two prefabs in turn.
		PowerupHolder ahead = Holder(Ahead(4), 1), aside = Holder(Ahead(0, 20), 1);
		Host.Step(F);
		Assert.Equal("Boost(Clone)", ahead.CurrentPowerup.name);
		Assert.Equal("Shield(Clone)", aside.CurrentPowerup.name);
		boost = ahead.CurrentPowerup.GetComponent<Boost>();
		bool picked = false, expired = false;
		player.PowerupPickedUp += delegate { picked = true; };
		boost.Expired += delegate { expired = true; };

		Host.SetKey(KeyCode.Space, true);
		Assert.True(TestLevel.RunUntil(() => picked, 2));
		Assert.Same(boost, player.CurrentPowerup);
		Assert.NotEmpty(ahead.audio.PlayedClips);
		// With a 1 s respawn delay, the holder is still empty 0.9 s after the pickup and full
		// again by 1.05 s.
		TestLevel.Run(0.9f);
		Assert.Null(ahead.CurrentPowerup);
		TestLevel.Run(0.15f);
		Assert.Equal("Boost(Clone)", ahead.CurrentPowerup.name);

		// Picking up the Shield while holding the Boost expires the Boost, and the Boost object is
		// gone one frame later.
		player.transform.position = aside.transform.position;
		Host.Step(F);
		Assert.True(expired);
		Assert.IsType<Shield>(player.CurrentPowerup);
		Host.Step(F);
		// Unity's == reports a destroyed object as null while the C# reference still exists, so
		// Assert.True is used here rather than Assert.Null.
		Assert.True(boost == null);
	}

	[Fact]
	public void BoostLightsTheFlameAndSpeedsTheRacerUpWhileItsGroundedEnergyLasts()
	{
		Start();
		Boost boost = Pickup<Boost>(1);
		boost.FlamePrefab = Thing("Flame");
		boost.MaxSpeedIncreaseFactor = 10;
		boost.AccelerationFactor = 30;
		boost.BoostStartSound = Clip("Whoosh");
		Level(boost);
		boost = Give<Boost>(player);
		Host.SetKey(KeyCode.Space, true);
		// 1.5 s of plain driving gives the cruise speed to compare against. The flame is spawned
		// with the powerup but stays hidden until it is used.
		TestLevel.Run(1.5f);
		float cruise = Speed(player);
		Transform flame = player.transform.FindChild("Flame(Clone)");
		Assert.False(flame.gameObject.activeSelf);

		// Left Shift uses the boost. The flame shows, the acceleration boost equals
		// AccelerationFactor, speed rises by more than 5, and the start sound plays once.
		Host.SetKey(KeyCode.LeftShift, true);
		TestLevel.Run(0.5f);
		Assert.True(flame.gameObject.activeSelf);
		Assert.Equal(30, player.PowerupAccelerationBoost);
		Assert.True(Speed(player) > cruise + 5);
		Assert.Single(player.audio.PlayedClips, boost.BoostStartSound);
		Assert.True(boost.Energy < 0.6f);

		float energy = boost.Energy;
		// Lifted 5 m off the ground, the racer spends no energy during the 0.2 s it is airborne.
		player.transform.position += Vector3.up * 5;
		TestLevel.Run(0.2f);
		Assert.Equal(energy, boost.Energy);

		// When the energy runs out the powerup is dropped, both boosts return to 0, and the flame
		// is destroyed a frame later.
		Assert.True(TestLevel.RunUntil(() => player.CurrentPowerup == null, 2));
		Assert.Equal(0, player.PowerupSpeedBoost + player.PowerupAccelerationBoost);
		Host.Step(F);
		Assert.True(flame == null);
	}

	[Fact]
	public void ShieldKeepsDamageOffWhileItsEnergyLastsAndDropsWhenPaused()
	{
		Start();
		Level(ShieldPrefab(2));
		Shield shield = Give<Shield>(player);
		Host.SetKey(KeyCode.LeftShift, true);
		TestLevel.Run(1);
		Transform bubble = player.transform.FindChild("Bubble(Clone)");
		Assert.True(player.IsShielded && bubble.gameObject.activeSelf);
		// With the bubble up, 1000 damage leaves all 100 hit points.
		player.TakeDamage(1000);
		Assert.Equal(100, player.HitPoints);
		Assert.Same(shield.ShieldStartSound, player.audio.PlayedClips[0]);
		Assert.Contains(shield.ShieldLoopSound, player.audio.PlayedClips);

		// Disappear drops the shield. For the next second no sound plays, yet the shield is still
		// the racer's powerup.
		player.Disappear();
		Assert.False(player.IsShielded);
		int played = player.audio.PlayedClips.Count;
		TestLevel.Run(1);
		Assert.Equal(played, player.audio.PlayedClips.Count);
		Assert.Same(shield, player.CurrentPowerup);

		// The shield comes back up later and drops for good once its 2 units of energy are spent,
		// and the bubble is destroyed a frame after that.
		Assert.True(TestLevel.RunUntil(() => player.IsShielded, 2));
		Assert.True(TestLevel.RunUntil(() => player.CurrentPowerup == null, 2));
		Assert.False(player.IsShielded);
		Host.Step(F);
		Assert.True(bubble == null);
	}

	[Fact]
	public void TntFliesToItsAimAndBlastsTheOthersAroundButNotItsOwner()
	{
		Start();
		TNTProjectile dynamite = Prefab<TNTProjectile>("Dynamite", false, true);
		dynamite.PoofPrefab = Thing("Poof");
		dynamite.ExplosionPrefab = Thing("Boom");
		TNT tnt = Pickup<TNT>(0);
		tnt.ProjectilePrefab = dynamite.gameObject;
		tnt.TargetOffset = new Vector3(0, 0, 6);
		tnt.ExplosionRadius = 8;
		tnt.Damage = 50;
		Level(tnt);
		Give<TNT>(player);
		// The dynamite aims 6 m ahead, and the blast must land within 1 m of aim, a point 1 m
		// below Ahead(6).
		Vector3 aim = Ahead(6) - Vector3.up;
		// With radius 8 around aim, Melonie is about 2 m off and loses 50 of 100 hit points, and
		// Gary is about 24 m off and untouched. The chicken, about 3.7 m off, is blown up. The
		// player, about 6.1 m off, is spared as the owner.
		MelonRacer near = Racer("Melonie", Ahead(8)), far = Racer("Gary", Ahead(30));
		Chicken chicken = Chicken(Ahead(4, 3));

		Host.SetKey(KeyCode.LeftShift, true);
		Assert.True(TestLevel.RunUntil(() => !Gone("Boom(Clone)"), 2));
		Assert.True(Vector3.Distance(aim, GameObject.Find("Boom(Clone)").transform.position) < 1);
		Assert.Equal(50, near.HitPoints);
		Assert.Equal(100, far.HitPoints);
		Assert.Equal(100, player.HitPoints);
		Host.Step(F);
		Assert.True(chicken == null);
		Assert.True(Stat("TNTUsed") && Stat("ChickensExploded"));
	}

	[Fact]
	public void CarrotMissileFollowsTheWaypointsLocksOnARacerAheadAndBlowsItUp()
	{
		Start();
		Level(CarrotPrefab());
		Give<CarrotMissile>(player);
		// Melonie waits halfway between track points 1 and 2, and Gary 4 m behind the player, so
		// only Melonie is ahead to lock onto.
		MelonRacer target = Racer("Melonie", (RaceLevel.TrackPoint(1) + RaceLevel.TrackPoint(2)) / 2);
		Racer("Gary", Ahead(-4));
		player.ActivatePowerup();
		CarrotMissileProjectile missile = GameObject.Find("Carrot(Clone)").GetComponent<CarrotMissileProjectile>();
		// The missile starts at Velocity 5 and must reach MaxVelocity 30 within 0.6 s. It must
		// then lock on within 3 s while still heading for waypoint 1.
		Assert.True(TestLevel.RunUntil(() => missile.Velocity == missile.MaxVelocity, 0.6f));
		Assert.True(TestLevel.RunUntil(() => missile.Target != null, 3));
		Assert.Same(target, missile.Target);
		Assert.Equal(1, missile.NextWaypoint.Number);
		// The hit sends Melonie to respawn. The missile is destroyed a frame later and leaves its
		// explosion behind.
		Assert.True(TestLevel.RunUntil(() => target.IsRespawining, 2));
		Host.Step(F);
		Assert.True(missile == null);
		Assert.False(Gone("Boom(Clone)"));
	}

	[Fact]
	public void CarrotMissileExplodesOnAChickenOrWhenItsLifeEnds()
	{
		Start();
		CarrotMissile carrot = CarrotPrefab();
		Level(carrot);
		Give<CarrotMissile>(player);
		// The chicken sits midway between a point 2 m ahead and the first waypoint, in the
		// missile's path, and the missile goes down with it.
		Chicken chicken = Chicken((Ahead(2) + race.FirstWaypoint.transform.position) / 2);
		player.ActivatePowerup();
		Assert.True(TestLevel.RunUntil(() => chicken == null, 1));
		Assert.True(Gone("Carrot(Clone)"));

		// A second missile with nothing to hit must vanish between LifeSpan and LifeSpan plus two
		// frames after firing, here 1.5 s to 1.5 s + 2F.
		Give<CarrotMissile>(player);
		player.ActivatePowerup();
		float fired = Time.time;
		Assert.True(TestLevel.RunUntil(() => Gone("Carrot(Clone)"), 3));
		float life = carrot.CarrotMissileProjectilePrefab.GetComponent<CarrotMissileProjectile>().LifeSpan;
		Assert.InRange(Time.time - fired, life, life + 2 * F);
	}

	[Fact]
	public void GlueSlowsTheUnshieldedRacersThatDriveIntoItUntilItEnds()
	{
		Start();
		// The glue area is a 6-unit trigger box that the bomb, a physics body, spawns where it
		// lands.
		GlueAreaEffect area = Prefab<GlueAreaEffect>("Glue", true, false, 6);
		GlueBombProjectile bomb = Prefab<GlueBombProjectile>("Bomb", false, true);
		bomb.PoofPrefab = Thing("Poof");
		bomb.AreaGoobPrefab = area.gameObject;
		GlueBomb glue = Pickup<GlueBomb>(0);
		glue.ProjectilePrefab = bomb.gameObject;
		glue.TargetOffset = new Vector3(0, 0, 12);
		glue.SlowFactor = 0.2f;
		glue.LifeSpan = 3;
		// The player gets the glue bomb, and Melonie gets the second prefab in turn, a 10-energy
		// shield she raises at once.
		Level(glue, ShieldPrefab(10));
		Give<GlueBomb>(player);
		MelonRacer shielded = Racer("Melonie", Ahead(0, 2));
		Give<Shield>(shielded);
		shielded.ActivatePowerup();
		// The bomb aims 12 m ahead, so the glue must land within 1 m of a point 1 m below
		// Ahead(12).
		Vector3 aim = Ahead(12) - Vector3.up;
		player.ActivatePowerup();
		Assert.True(TestLevel.RunUntil(() => !Gone("Glue(Clone)"), 2));
		Assert.True(Vector3.Distance(aim, GameObject.Find("Glue(Clone)").transform.position) < 1);

		MelonRacer[] racers = { player, shielded };
		bool[] slowed = new bool[2];
		float[] last = new float[2];
		float fastestInside = 0;
		Host.SetKey(KeyCode.Space, true);
		shielded.Forward = 1;
		TestLevel.RunUntil(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				// A racer counts as slowed when its speed drops below half the previous frame's,
				// for example from 12 to 5. Because last starts at 0, the first frame can never
				// count.
				slowed[i] |= Speed(racers[i]) < last[i] / 2;
				last[i] = Speed(racers[i]);
			}
			// After the player is slowed, its top speed within 2 m of the aim is kept. It must
			// stay between 0.1 and 15 × 0.2 + 0.1 = 3.1.
			if (slowed[0] && Vector3.Distance(aim, player.transform.position) < 2) fastestInside = Math.Max(fastestInside, Speed(player));
			return false;
		}, 2);
		// Only the unshielded player is slowed, and the glue must be gone within 1.5 s more.
		Assert.Equal(new[] { true, false }, slowed);
		Assert.InRange(fastestInside, 0.1f, 15 * glue.SlowFactor + 0.1f);
		Assert.True(TestLevel.RunUntil(() => Gone("Glue(Clone)"), 1.5f));
	}

	[Fact]
	public void GatlingFiresAlternateBarrelsWhoseSeedsHitTheFirstRacerOrChickenAndStopsWhenPaused()
	{
		Start();
		GatlingBullet seed = Prefab<GatlingBullet>("Seed", true, true, 0.1f);
		seed.Range = 1;
		seed.Speed = 40;
		seed.Damage = 10;
		GameObject gunModel = Thing("Gun");
		Thing("LeftBarrel", gunModel.transform);
		Thing("RightBarrel", gunModel.transform);
		// The flash starts hidden. Its local position shows which barrel fired last.
		Thing("Flash", gunModel.transform).SetActive(false);
		GatlingSeedGun gun = Pickup<GatlingSeedGun>(1);
		gun.GunPrefab = gunModel;
		gun.BulletPrefab = seed.gameObject;
		gun.LeftBarrelOffset = new Vector3(-0.5f, 0, 1);
		gun.RightBarrelOffset = new Vector3(0.5f, 0, 1);
		gun.FireRate = 0.1f;
		gun.StartSound = Clip("Spin");
		gun.LoopSound = Clip("Rattle");
		gun.EndSound = Clip("Stop");
		Level(gun);
		gun = Give<GatlingSeedGun>(player);
		// Melonie, 8 m ahead, stands in front of Gary at 12 m. The chicken stands 4 m ahead on the
		// left barrel's line, x -0.5.
		MelonRacer target = Racer("Melonie", Ahead(8)), behind = Racer("Gary", Ahead(12));
		Chicken chicken = Chicken(Ahead(4, -0.5f));
		Transform flash = player.transform.FindChild("Gun(Clone)").FindChild("Flash");

		Host.SetKey(KeyCode.LeftShift, true);
		// Shots alternate: the left barrel fires first and the right one FireRate, 0.1 s, later.
		Assert.True(TestLevel.RunUntil(() => flash.gameObject.activeSelf, 0.3f));
		Assert.Equal(gun.LeftBarrelOffset, flash.localPosition);
		TestLevel.Run(gun.FireRate);
		Assert.Equal(gun.RightBarrelOffset, flash.localPosition);
		// In 0.3 s the chicken is gone and Melonie takes 2 to 5 hits of 10. Gary behind her takes
		// none, since seeds hit the first racer or chicken.
		TestLevel.Run(0.3f);
		Assert.True(chicken == null);
		Assert.InRange(target.HitPoints, 50, 80);
		Assert.Equal(100, behind.HitPoints);

		// From Disappear on, the gun's energy holds. After 0.3 s to settle, Melonie takes no more
		// hits for 0.5 s. The gun model lasts until the powerup ends and is destroyed a frame
		// later.
		player.Disappear();
		float energy = gun.Energy;
		TestLevel.Run(0.3f);
		float hitPoints = target.HitPoints;
		TestLevel.Run(0.5f);
		Assert.Equal(hitPoints, target.HitPoints);
		Assert.Equal(energy, gun.Energy);
		Assert.False(flash == null);
		Assert.True(TestLevel.RunUntil(() => player.CurrentPowerup == null, 3));
		Host.Step(F);
		Assert.True(flash == null);
	}

	[Fact]
	public void SuperMelonFloatsShieldedAndZapsTheRacerAheadUntilItsEnergyEnds()
	{
		Start();
		Level(SuperPrefab());
		SuperMelon super = Give<SuperMelon>(player);
		MelonRacer target = Racer("Melonie", Ahead(10)), aside = Racer("Gary", Ahead(3, 6));
		Host.SetKey(KeyCode.LeftShift, true);
		// One frame after Left Shift, the outfit and cape are on, the racer is shielded and its
		// gravity is 0. On the next frame the first beam ends at Melonie.
		Host.Step(F);
		Transform outfit = player.transform.FindChild("Outfit(Clone)");
		Assert.True(outfit.FindChild("Cape").gameObject.activeInHierarchy);
		Assert.True(player.IsShielded);
		Assert.Equal(0, player.Motor.movement.gravity);
		Host.Step(F);
		LineRenderer beam = GameObject.Find("Lasers(Clone)").GetComponentInChildren<LineRenderer>();
		Assert.Equal(target.transform.position, Host.LinePositions(beam)[1]);

		// The zap lands between 0.6 and 0.8 s. The beam hides a frame later, and Gary, off to the
		// side, is untouched.
		TestLevel.Run(0.6f);
		Assert.False(target.IsRespawining);
		Assert.True(TestLevel.RunUntil(() => target.IsRespawining, 0.2f));
		Host.Step(F);
		Assert.False(beam.gameObject.activeSelf);
		Assert.False(aside.IsRespawining);

		// When the energy is spent, the outfit and lasers are destroyed, the shield drops, gravity
		// returns to 20, and EndSound is the last clip played.
		Assert.True(TestLevel.RunUntil(() => player.CurrentPowerup == null, 3));
		Host.Step(F);
		Assert.True(outfit == null && beam == null);
		Assert.False(player.IsShielded);
		Assert.Equal(20, player.Motor.movement.gravity);
		Assert.Same(super.EndSound, player.audio.PlayedClips[player.audio.PlayedClips.Count - 1]);
		// Back on the ground, the owner drives on.
		Vector3 at = player.transform.position;
		Host.SetKey(KeyCode.Space, true);
		TestLevel.Run(1);
		Assert.True(player.Motor.IsGrounded());
		// After a second of driving, the racer must be grounded with y between -0.3 and -0.1 and
		// more than 5 m from where it came down.
		Assert.InRange(player.transform.position.y, -0.3f, -0.1f);
		Assert.True(Vector3.Distance(at, player.transform.position) > 5);
	}

	[Fact]
	public void SuperMelonsZapMissesARacerThatRaisesItsShieldInTime()
	{
		Start();
		Level(SuperPrefab(), ShieldPrefab(5));
		Give<SuperMelon>(player);
		MelonRacer target = Racer("Melonie", Ahead(10));
		Give<Shield>(target);
		// Melonie raises her shield 0.5 s in, before the 0.6 to 0.8 s window in which the previous
		// test's target was hit.
		player.ActivatePowerup();
		TestLevel.Run(0.5f);
		target.ActivatePowerup();
		TestLevel.Run(1);
		Assert.False(target.IsRespawining);
	}

	[Fact]
	public void ARacerThatRunsIntoAnObstacleExplodesIntoChunksThatSprayAndDespawn()
	{
		Start();
		// The Chunks prefab holds one Bit that lasts 1.2 s and then leaves a Spray that destroys
		// itself after 0.5 s. The chunks root lasts 2 s.
		ChunksControl chunks = Thing("Chunks").AddComponent<ChunksControl>();
		chunks.LifeSpan = 2;
		SmallChunk bit = Thing("Bit", chunks.transform).AddComponent<SmallChunk>();
		bit.lifeSpan = 1.2f;
		bit.sprayPrefab = Thing("Spray");
		bit.sprayPrefab.AddComponent<TimedDestruction>().Lifespan = 0.5f;
		player.ChunksControl = chunks;
		GameObject fence = RaceLevel.Make("Fence", null);
		fence.layer = 10;
		fence.transform.position = Ahead(5);
		fence.AddComponent<BoxCollider>().isTrigger = true;
		fence.AddComponent<Obstacle>().StartingHitPoints = 100;
		fence.SetActive(true);

		Host.SetKey(KeyCode.Space, true);
		// Driving into the 100-hit-point fence 5 m ahead hides the player, sends it to respawn,
		// and submits NumCrashes.
		Assert.True(TestLevel.RunUntil(() => player.IsRespawining, 2));
		Assert.False(player.gameObject.activeSelf);
		Assert.True(Stat("NumCrashes"));
		GameObject pieces = GameObject.Find("Chunks(Clone)");
		// Within 1.3 s the Bit has ended and left its Spray, which is gone 0.6 s later. After that
		// the chunks clone goes and the player comes back.
		Assert.True(TestLevel.RunUntil(() => !Gone("Spray(Clone)"), 1.3f));
		Assert.Null(pieces.transform.FindChild("Bit"));
		Assert.True(TestLevel.RunUntil(() => Gone("Spray(Clone)"), 0.6f));
		Assert.True(TestLevel.RunUntil(() => pieces == null, 1));
		Assert.True(TestLevel.RunUntil(() => player.gameObject.activeSelf, 1));
	}
}
