/*
 * Plays the first level through the host's simulated keys, frames and clock, checking spawning,
 * scene changes, walking and jumping, the lift, attractors, box pulling, death and respawn, the
 * cannon, passthrough platforms and contact triggers. Each test starts a fresh level with
 * TestHost.Level, moves characters directly with Put or by holding keys, advances time, then reads
 * positions, flags, sounds and log lines back from the engine host. Snow and Sand look the
 * characters up on every access, so after a respawn they return the new object, and several tests
 * park Sand at x 20 so it stays out of the way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The level (start, walking, pulling, death, platforms) through the host program's "Level 1" and its character prefabs.
public class LevelTests
{
	/// <summary>
	/// Any log line starting with Exception fails the test, so errors the game only logged are
	/// caught too.
	/// </summary>
	static void NoExceptions() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }

	/// <summary>
	/// Read on every access: null before that character spawns and the new instance after a
	/// respawn.
	/// </summary>
	static CharacterLogic Snow { get { return CharacterLogic.SnowCharacter; } }
	static CharacterLogic Sand { get { return CharacterLogic.SandCharacter; } }
	/// <summary>
	/// GameObject.Find gives null for a missing name, so a wrong name fails here with an exception.
	/// </summary>
	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>
	/// All keys go down together, stay down for the given time and come up together, so
	/// combinations are held at once.
	/// </summary>
	static void Hold(float seconds, params KeyCode[] keys) {
		foreach (KeyCode k in keys) EngineHost.Press(k);
		EngineHost.Seconds(seconds);
		foreach (KeyCode k in keys) EngineHost.Release(k);
	}

	/// <summary>
	/// Sets the character straight at x, y on the z = 0 plane, with no walking.
	/// </summary>
	static void Put(CharacterLogic c, float x, float y = 0) { c.SetPosition(new Vector3(x, y, 0)); }

	// ------------------------------------------------------------------ level start
	[Fact]
	public void LevelStartSpawnsTheLocalCharacterAndPSpawnsTheOther() {
		TestHost.Level();
		Assert.True(Network.isServer);
		// alone, the character does not move yet
		Hold(0.5f, KeyCode.D);
		Assert.Equal(new Vector3(Scenes.SnowSpawnX, 0, 0), Snow.transform.position);
		Assert.Null(Sand);
		// Loading the level records a checkpoint event naming it.
		Assert.Equal("level_loaded Level 1", MixpanelEventAction.LastCheckpoint);
		TestHost.Press(KeyCode.P);
		Assert.Equal(Scenes.SandSpawnX, Sand.transform.position.x);
		TestHost.Press(KeyCode.P);
		// A second P must not add another Sand: exactly one exists afterwards.
		Assert.Single(Object.FindObjectsOfType(typeof(CharacterLogic)), c => ((CharacterLogic)c).WhichCharacterIsThis == WhichCharacter.Sand);
		TestHost.Press(KeyCode.O);
		// O handed local control to Sand.
		Assert.Same(Sand, CharacterLogic.LocalCharacter);
	}

	[Fact]
	public void SpawnPriorityAndEditorSpawns() {
		// the best priority wins; an editor spawn counts 1000 more, in the editor only
		TestHost.Level(true, before: () => Find<SpawnPoint>("Snow Checkpoint").Priority = 5);
		Assert.Equal(new Vector3(Scenes.PlatformX, 2, 0), Snow.transform.position);
		// The same setup with the second flag set: the editor spawn's 1000 bonus beats the
		// checkpoint's priority 5.
		TestHost.Level(true, true, before: () => Find<SpawnPoint>("Snow Checkpoint").Priority = 5);
		Assert.Equal(new Vector3(Scenes.PassthroughX, 0, 0), Snow.transform.position);
		// With Snow Spawn deactivated the checkpoint wins with no priority change.
		TestHost.Level(true, before: () => GameObject.Find("Snow Spawn").active = false);
		Assert.Equal(new Vector3(Scenes.PlatformX, 2, 0), Snow.transform.position);
	}

	[Fact]
	public void BothCutScenesReachedLoadTheNextScene() {
		TestHost.Level(true);
		Put(Snow, Scenes.CutSceneX);
		EngineHost.Seconds(3);
		// Snow alone at the cut scene for 3 s changes nothing; the scene waits for both.
		Assert.Equal(Scenes.Level, Application.loadedLevelName);
		Put(Sand, Scenes.CutSceneX);
		EngineHost.Seconds(1);
		// Within a second of Sand arriving her camera is faded out, yet the splash loads only 1.5
		// s after that.
		Assert.Equal(1, Find<CCFadeEffect>("Sand Camera").CurAlpha, 1);
		Assert.Equal(Scenes.Level, Application.loadedLevelName);
		EngineHost.Seconds(1.5f);
		Assert.Equal(Scenes.Splash, Application.loadedLevelName);
	}

	[Fact]
	public void NextSceneActionCountsForBothCharacters() {
		TestHost.Level(true);
		Put(Snow, Scenes.ExitX);
		EngineHost.Frames(3);
		// Only Snow reached the exit, and three frames sufficed to load the splash.
		Assert.Equal(Scenes.Splash, Application.loadedLevelName);
	}

	// ------------------------------------------------------------------ walking and jumping
	[Fact]
	public void WalkingBrakingJumpingAndLanding() {
		TestHost.Level(true);
		Put(Sand, 20);
		Hold(0.5f, KeyCode.D);
		float walked = Snow.transform.position.x;
		// Half a second of D walks Snow 1.5 to 2.5 units right.
		Assert.InRange(walked, 1.5f, 2.5f);
		Assert.Equal(CharacterAnimator.AnimationState.MovingRight, Snow.CharacterAnimator.State);
		EngineHost.Seconds(0.5f);
		// After release she brakes, sliding 0.05 to 0.5 further, and comes to rest with zero
		// horizontal velocity.
		Assert.InRange(Snow.transform.position.x - walked, 0.05f, 0.5f);
		Assert.Equal(0, Snow.CurrentVelocity.x, 2);
		Assert.Equal(CharacterAnimator.AnimationState.Standing, Snow.CharacterAnimator.State);
		Hold(0.1f, KeyCode.UpArrow);
		Assert.Contains(EngineHost.Sounds, s => s.StartsWith("Snow(Clone): snow jump"));
		EngineHost.Seconds(0.4f);
		// A 0.1 s tap jumps; 0.4 s later she is 2 to 3.5 high, and 1.5 s after that she is back at
		// y 0 with a landing sound.
		Assert.InRange(Snow.transform.position.y, 2, 3.5f);
		EngineHost.Seconds(1.5f);
		Assert.Equal(0, Snow.transform.position.y, 3);
		Assert.Contains(EngineHost.Sounds, s => s.StartsWith("Snow(Clone): snow land"));
		// Sand is not local: its keys move nobody else, and A/J move Snow left
		Hold(0.3f, KeyCode.J);
		Assert.True(Snow.transform.position.x < walked);
		Assert.Equal(20, Sand.transform.position.x, 3);
		NoExceptions();
	}

	[Fact]
	public void JumpOnlyWithinTheWindowAfterTheGroundAndGravityAfterTheKickIn() {
		TestHost.Level(true);
		// Dropped from y 10 she is still falling after 0.5 s, outside the window that follows
		// ground contact, so Space does not jump.
		Put(Snow, 0, 10);
		EngineHost.Seconds(0.5f);
		Hold(0.1f, KeyCode.Space);
		Assert.False(Snow.IsJumping);
		// Two seconds let her land before the real jump.
		EngineHost.Seconds(2);
		// a jump: no gravity for JumpGravityKickIn, so the rise is JumpVelocity for that time
		Snow.JumpGravityKickIn = 0.5f;
		Hold(0.4f, KeyCode.W);
		// With gravity off for 0.5 s, a rise of 2.4 to 2.8 over 0.4 s means a jump speed of 6 to 7
		// units a second.
		Assert.InRange(Snow.transform.position.y, 2.4f, 2.8f);
	}

	[Fact]
	public void EasyJumpKeepsTheDirectionUnlessTheSettingIsOff() {
		TestHost.Level(true);
		Hold(0.2f, KeyCode.D, KeyCode.W);
		EngineHost.Seconds(0.3f);
		// D and W together start a jump, and 0.3 s after both keys are up she still moves right.
		Assert.True(Snow.IsMovingRight);
		EngineHost.Seconds(2);
		CharacterLogic.EnableEasyJumpMode = false;
		Hold(0.2f, KeyCode.D);
		// With easy jump off, the same jump after a walk no longer carries her right once the keys
		// are up.
		Hold(0.2f, KeyCode.D, KeyCode.W);
		EngineHost.Seconds(0.3f);
		Assert.False(Snow.IsMovingRight);
	}

	[Fact]
	public void StandingOnTheLiftCarriesTheCharacterUp() {
		TestHost.Level(true);
		Put(Snow, Scenes.LiftX, 0.6f);
		EngineHost.Seconds(3);
		// From y 0.6 on the lift she rides to 3.5 within 3 s and still counts as grounded.
		Assert.Equal(3.5f, Snow.transform.position.y, 1);
		Assert.True(Snow.GetComponent<CharacterController>().isGrounded);
		// walking on it while it rises she stays on its top
		TestHost.Level(true);
		Put(Snow, Scenes.LiftX + 1, 0.6f);
		EngineHost.Seconds(0.5f);
		Hold(0.5f, KeyCode.A);
		EngineHost.Seconds(2);
		Assert.Equal(3.5f, Snow.transform.position.y, 2);
	}

	[Fact]
	public void AttractorsSteerOrTakeOverInput() {
		TestHost.Level(true);
		Put(Sand, 20);
		Put(Snow, Scenes.CannonX + 2);
		EngineHost.Seconds(1);
		// Starting 2 units right of the cannon she is pulled onto its x within a second, compared
		// to the nearest whole unit.
		Assert.Equal(Scenes.CannonX, Snow.transform.position.x, 0);
		Find<CharacterAttractor>("Cannon Switch").OverridePlayerInput = true;
		Hold(0.5f, KeyCode.D);
		// With input overridden, holding D cannot move her off that spot.
		Assert.Equal(Scenes.CannonX, Snow.transform.position.x, 0);
	}

	[Fact]
	public void YellAndTheKillKeys() {
		TestHost.Level(true);
		TestHost.Press(KeyCode.S);
		Assert.Contains(EngineHost.Sounds, s => s.StartsWith("Snow(Clone): snow yell"));
		Snow.CharacterAnimator = null;	// a character with no animator still dies
		Hold(0.05f, KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.K);
		Assert.True(Snow.IsDead);
	}

	// ------------------------------------------------------------------ pulling
	[Fact]
	public void WalkingIntoTheBoxPushesItByItsHandleUntilLetGo() {
		TestHost.Level(true);
		Put(Sand, 20);
		GameObject box = GameObject.Find("Box");
		Hold(1.5f, KeyCode.D);
		// Walking right for 1.5 s reaches the box and takes its handle; while pulled, its network
		// rigidbody is off and its audio plays.
		Assert.Same(box.GetComponent<Pullable>(), Snow.ObjectBeingPulled);
		Assert.False(box.GetComponent<NetworkRigidbody>().enabled);
		Assert.True(box.audio.isPlaying);
		float x = box.transform.position.x;
		Hold(1, KeyCode.D);
		// Another second of D moves the box 0.2 to 2.5 units, with Snow following.
		Assert.InRange(box.transform.position.x - x, 0.2f, 2.5f);
		Assert.InRange(Snow.transform.position.x - (x - 1), 0.2f, 2.5f);
		EngineHost.Frames(2);
		// Two frames after the key is released the handle is let go, the rigidbody is back on and
		// the audio stops.
		Assert.False(Snow.IsPullingHandle);
		Assert.True(box.GetComponent<NetworkRigidbody>().enabled);
		Assert.False(box.audio.isPlaying);
		EngineHost.Seconds(1);
		x = box.transform.position.x;
		// with collision ignored the character walks through the box and takes no handle
		box.GetComponent<Pullable>().SetIgnoreCollisionWith(Snow.collider, true);
		Hold(1, KeyCode.D);
		Assert.True(Snow.transform.position.x > x + 1);
		Assert.False(Snow.IsPullingHandle);
		NoExceptions();
	}

	[Fact]
	public void PullReachBreakAndClickReach() {
		TestHost.Level(true);
		Pullable box = Find<Pullable>("Box");
		Put(Snow, Scenes.BoxX - 3);
		EngineHost.Frames(2);
		Snow.TryToPull(box, Vector3.zero);
		// Three units away is too far to grab, so TryToPull only walks her toward the box.
		Assert.False(Snow.IsPullingHandle);
		Assert.True(Snow.IsMovingRight);
		Put(Snow, Scenes.BoxX - 0.9f);
		EngineHost.Frames(2);
		Snow.TryToPull(box, Vector3.zero);
		// At 0.9 units TryToPull takes the handle at once.
		Assert.True(Snow.IsPullingHandle);
		// held by the mouse while standing; moving away or past PullBreakReach lets go
		EngineHost.MouseButton(0, true);
		EngineHost.Frames(5);
		Assert.True(Snow.IsPullingHandle);
		Hold(0.1f, KeyCode.A);
		// Pressing A moves her away and drops the handle even with the mouse still held.
		Assert.False(Snow.IsPullingHandle);
		Put(Snow, Scenes.BoxX - 0.9f);
		EngineHost.Frames(2);
		Snow.TryToPull(box, Vector3.zero);
		EngineHost.Frames(5);
		Assert.True(Snow.IsPullingHandle);
		box.transform.position += new Vector3(3, 0, 0);
		EngineHost.Frames(2);
		// Shifting the box 3 units takes it past the break reach, so the pull ends with no input.
		Assert.False(Snow.IsPullingHandle);
		Put(Snow, Scenes.BoxX - 6);
		EngineHost.Frames(2);
		Snow.TryToPull(box, Vector3.zero);
		// At 6 units the box is out of reach even to walk toward.
		Assert.False(Snow.IsMovingRight);
	}

	// ------------------------------------------------------------------ death and respawn
	[Fact]
	public void TheKillerKillsThenTheCharacterBlinksIsRemovedAndRespawns() {
		TestHost.Level(true);
		Put(Snow, 20);
		CharacterLogic sand = Sand;
		TestHost.Press(KeyCode.O);
		EngineHost.Press(KeyCode.A);
		// Sand, now local, walks left into the killer for at most 120 frames, and dies 1 to 1.5
		// units past its x.
		for (int i = 0; i < 120 && !sand.IsDead; i++) EngineHost.Frame();
		EngineHost.Release(KeyCode.A);
		Assert.True(sand.IsDead);
		Assert.InRange(sand.transform.position.x, Scenes.KillerX + 1, Scenes.KillerX + 1.5f);
		Assert.Equal(CharacterAnimator.AnimationState.Dead, sand.CharacterAnimator.State);
		Assert.True(sand.animation.IsPlaying("death"));
		// Her camera has begun to fade.
		Assert.InRange(Find<CCFadeEffect>("Sand Camera").CurAlpha, 0.01f, 1);
		Renderer body = sand.transform.Find("Body").renderer;
		bool hidden = false;
		// The body renderer must be off in at least one of the next 20 frames, which shows the
		// blinking.
		for (int i = 0; i < 20; i++) { EngineHost.Frame(); hidden |= !body.enabled; }
		Assert.True(hidden);
		EngineHost.Seconds(1.1f);
		// Unity objects test false once destroyed: at 1.1 s the dead Sand still exists, and 0.2 s
		// later it is gone and a live Sand stands at the spawn.
		Assert.True(sand);
		EngineHost.Seconds(0.2f);
		Assert.False(sand);
		Assert.Equal(Scenes.SandSpawnX, Sand.transform.position.x);
		Assert.False(Sand.IsDead);
		NoExceptions();
	}

	[Fact]
	public void TheCannonFiresEveryPauseTimePlusOneFramesUnlessHeldAndBulletsExpire() {
		TestHost.Level(true);
		Projectile cannon = Find<Projectile>("Cannon");
		// Counts live bullets by their clone name.
		int Bullets() { return EngineHost.SceneObjects.Count(g => g.name == "Bullet(Clone)"); }
		Assert.Equal(1, Bullets());
		EngineHost.Frames(58);
		// From one bullet, a second appears within 58 frames.
		Assert.Equal(2, Bullets());
		// Entering the trigger holds fire; a null collider is accepted here.
		cannon.OnGameTriggerEnter(null);
		EngineHost.Frames(91);
		// With fire held for 91 frames every bullet in flight expires.
		Assert.Equal(0, Bullets());
		cannon.OnGameTriggerExit(null);
		EngineHost.Frames(60);
		// Leaving the trigger resumes firing: one bullet within 60 frames.
		Assert.Equal(1, Bullets());
		// a jump into the bullets kills
		Put(Snow, Scenes.CannonX + 3, 2);
		EngineHost.Seconds(1);
		Assert.True(Snow.IsDead);
	}

	// ------------------------------------------------------------------ platforms and contact triggers
	[Fact]
	public void PassthroughPlatformIsSolidOnlyUnderACharacterOnIt() {
		TestHost.Level(true);
		Collider platform = GameObject.Find("Passthrough Platform").collider;
		MovingObject lift = Find<MovingObject>("Lift");
		// The lift replaces the platform's actions, so its start and end actions show in
		// lift.CurrentState.
		platform.GetComponent<PlatformPassthrough>().Actions = new Action[] { lift };
		Put(Snow, Scenes.PassthroughX);
		EngineHost.Frames(2);
		// With Snow on the ground beneath it the platform stays a trigger and does not block her.
		Assert.True(platform.isTrigger);
		// rising fast it passes up through, then lands on top: solid, and the start actions run
		Snow.JumpVelocity = 9;
		Hold(0.1f, KeyCode.W);
		EngineHost.Frames(12);
		Assert.InRange(Snow.transform.position.y, 1, 3);
		// Twelve frames into the rise she is 1 to 3 high, passing through the still non-solid
		// platform.
		Assert.True(platform.isTrigger);
		EngineHost.Seconds(2);
		Assert.False(platform.isTrigger);
		Assert.True(lift.CurrentState);
		// Landed on top at y 3 the platform is solid and the start action has turned the lift on.
		Assert.Equal(3, Snow.transform.position.y, 2);
		Hold(1, KeyCode.D);
		EngineHost.Seconds(1);
		Assert.Equal(0, Snow.transform.position.y, 2);
		Assert.True(platform.isTrigger);
		// Walking off the edge drops her to 0; the platform is a trigger again and the lift is
		// off.
		Assert.False(lift.CurrentState);
		// feet within BelowTolerence under the top hold it solid; lower down they fall through
		Put(Snow, Scenes.PassthroughX, 2.95f);
		EngineHost.Frames(3);
		Assert.False(platform.isTrigger);
		Put(Snow, Scenes.PassthroughX, 2.7f);
		EngineHost.Frames(3);
		// 0.05 below the top of 3 holds it solid while 0.3 below does not, so BelowTolerence lies
		// between those.
		Assert.True(platform.isTrigger);
	}

	[Fact]
	public void CollisionTriggerCountsMatchingObjects() {
		TestHost.Level(true);
		CollisionTrigger sensor = Find<CollisionTrigger>("Lift Sensor");
		MovingObject lift = Find<MovingObject>("Lift");
		Put(Snow, Scenes.LiftX - 0.5f, 0.6f);
		Put(Sand, Scenes.LiftX + 0.5f, 0.6f);
		EngineHost.Seconds(0.5f);
		// Both characters on the lift sensor turn the lift on.
		Assert.True(lift.CurrentState);
		Put(Snow, 0);
		EngineHost.Seconds(0.2f);
		Assert.True(lift.CurrentState);
		Put(Sand, Scenes.SandSpawnX);
		EngineHost.Seconds(0.2f);
		// Each departure lowers the count: Sand alone still keeps the lift on, and it turns off
		// only when she leaves too.
		Assert.False(lift.CurrentState);
		// the layer mask and specific objects filter who counts
		sensor.LayerMask = 1 << Scenes.SnowLayer;
		Put(Sand, Scenes.LiftX, 0.6f);
		EngineHost.Seconds(0.2f);
		Assert.False(lift.CurrentState);
		// -1 sets every bit, so all layers count again and only the object list filters.
		sensor.LayerMask = -1;
		sensor.SpecificObjectsOnly = new[] { Snow.gameObject };
		Put(Sand, Scenes.SandSpawnX);
		// Sand leaves and comes back so her entry is tested under the new filter.
		EngineHost.Seconds(0.2f);
		Put(Sand, Scenes.LiftX, 0.6f);
		EngineHost.Seconds(0.2f);
		Assert.False(lift.CurrentState);
		// a body resting on a solid collision trigger counts until it leaves
		Put(Sand, Scenes.SandSpawnX);
		EngineHost.Frames(2);
		sensor.SpecificObjectsOnly = null;
		// A solid sensor makes objects rest on it instead of passing into it.
		sensor.collider.isTrigger = false;
		GameObject box = GameObject.Find("Box");
		box.transform.position = new Vector3(Scenes.LiftX, 2, 0);
		EngineHost.Seconds(0.5f);
		// The box resting on the lift counts, and stops counting two frames after it is moved
		// away.
		Assert.True(lift.CurrentState);
		box.transform.position = new Vector3(Scenes.BoxX, 0.5f, 0);
		EngineHost.Frames(2);
		Assert.False(lift.CurrentState);
	}

	[Fact]
	public void PlatformAndPodiumSoundsPlayTheirClip() {
		TestHost.Level(true);
		Put(Snow, Scenes.LiftX, 0.6f);
		EngineHost.Frames(3);
		Put(Snow, 0);
		EngineHost.Frames(3);
		// Stepping onto the lift sensor and off again plays its clank twice, once each way.
		Assert.Equal(2, EngineHost.Sounds.Count(s => s.StartsWith("Lift Sensor: lift clank")));
		Put(Snow, Scenes.TorchX + 1);
		EngineHost.Frames(3);
		Put(Snow, 0);
		EngineHost.Frames(3);
		// The same on-and-off at the podium plays its step only once.
		Assert.Equal(1, EngineHost.Sounds.Count(s => s.StartsWith("Sand Podium: podium step")));
	}
}
