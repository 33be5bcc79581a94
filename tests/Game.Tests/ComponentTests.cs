/*
 * Checks game components inside the simulated engine by advancing time and asserting on the
 * resulting scene. Each test either boots the game through Host.Boot, directly or through Run, or
 * resets the host and builds bare objects with Make, or scripts a whole session with StartRun.
 * EngineHost.Step and EngineHost.Run move time forward, and triggers, touches, axes and messages
 * are injected between them. Static flags and singletons carry over between tests, so tests clear
 * or rebuild them first, and the Engine collection keeps xUnit from running this class alongside
 * the others in it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class ComponentTests
{
	/// <summary>Boots to the menu, grants a pickup for the run and plays until the run has started.</summary>
	static Vehicle Run(Vehicle.Ability pickup = Vehicle.Ability.None, int seconds = 0) {
		// inRoll is static and, as the flip tests show, blocks new rolls while it is set, so a
		// roll left by an earlier test is cleared first.
		FlipCarTrigger.inRoll = false;
		Host.Boot();
		Vehicle car = GameManager.instance.playerVehicle;
		// With the default of 0 seconds, no pickup time is set and the pickup argument is ignored.
		if (seconds > 0)
			car.abilityManager.SetAdDuration(pickup, seconds);
		HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
		GameManager.instance.StartGameIntro();
		Host.RunUntil(() => GameManager.gameStarted, 30);
		return car;
	}

	/// <summary>A bare scene object with the given components, added in order.</summary>
	static GameObject Make(params Type[] types) {
		return new GameObject("Test", types);
	}

	[Fact]
	public void MachineGunsFireInTurnWhileThePickupIsOnAndStopAtItsEndOrOffACliff() {
		// A road with an obstacle in the car's lane within the guns' range.
		UnityEngine.Random.InitState(1);
		// The LMG pickup lasts one second: the guns fire through the 40 frames below and must be
		// off after the extra second that follows.
		Vehicle car = Run(Vehicle.Ability.LMG, 1);
		MachineGun[] guns = car.GetComponentsInChildren<MachineGun>(true);
		GameObject gunBase = car.GetComponentInChildren<LightMachineGuns>().baseObject;
		string order = "";
		// was keeps each gun's flash state from the last frame, so order gains a gun's index only
		// on the frame its flash turns on.
		bool[] was = new bool[2];
		for (int f = 0; f < 40; f++) {
			EngineHost.Step();
			for (int i = 0; i < 2; i++) {
				if (guns[i].muzzleFlash.activeSelf && !was[i])
					order += i;
				was[i] = guns[i].muzzleFlash.activeSelf;
			}
		}
		Assert.True(gunBase.activeSelf);
		// The first four flash starts must run 0, 1, 0, 1: the guns take turns and gun 0 goes
		// first.
		Assert.StartsWith("0101", order);
		// The shots hit the road's obstacle: a spark plays on its near face, facing the car.
		Assert.Contains(GameObject.Find("FX_Pool").GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying && p.transform.forward == Vector3.back
			&& Array.Exists(UnityEngine.Object.FindObjectsOfType<BoxCollider>(), c => c.GetComponentInParent<WorldSection>() != null
				&& Mathf.Abs(c.transform.InverseTransformPoint(p.transform.position).z + 0.5f) < 0.01f));
		EngineHost.Run(1f);
		Assert.False(gunBase.activeSelf);
		car.abilityManager.SetAdDuration(Vehicle.Ability.LMG, 30);
		car.abilityManager.SetupAbilities();
		EngineHost.Run(0.2f);
		Assert.True(gunBase.activeSelf);
		// Moving the car to y = -30, below the road, plays the fall off a cliff; the guns must
		// stop even though 30 seconds of pickup remain.
		car.transform.position = new Vector3(0f, -30f, 0f);
		EngineHost.Run(0.5f);
		Assert.False(gunBase.activeSelf);
	}

	[Fact]
	public void FlipTriggerSpinsTheCarUntilItLeaves() {
		Vehicle car = Run();
		FlipCarTrigger flip = Make(typeof(BoxCollider), typeof(FlipCarTrigger)).GetComponent<FlipCarTrigger>();
		flip.transform.position = car.transform.position;
		// This z torque must spin the car above 0.5 within 0.1 s, and with deactivateDistance 5
		// the roll must be over 0.3 s later.
		flip.torqueDirection = new Vector3(0f, 0f, 75000f);
		flip.deactivateDistance = 5f;
		EngineHost.ReportTrigger(flip.GetComponent<Collider>(), car.GetComponent<Collider>());
		EngineHost.Run(0.1f);
		Assert.True(CollisionManager.flipping && FlipCarTrigger.inRoll && InputManager.instance.inFlip);
		Assert.True(car.rBody.angularVelocity.magnitude > 0.5f);
		EngineHost.Run(0.3f);
		Assert.False(CollisionManager.flipping || FlipCarTrigger.inRoll || InputManager.instance.inFlip);
	}

	[Fact]
	public void FlipSkipsOthersAndGhostsRunsOneAtATimeEndsOnACrashAndAddsTheEntryAngle() {
		EngineHost.Reset();
		FlipCarTrigger.inRoll = CollisionManager.flipping = false;
		Make(typeof(InputManager));
		Func<Vehicle> car = () => {
			GameObject go = Make(typeof(Rigidbody), typeof(BoxCollider), typeof(Vehicle));
			go.layer = LayerMask.NameToLayer("Vehicle");
			return go.GetComponent<Vehicle>();
		};
		// Each call makes a new trigger rolled angle degrees about z with a unit z torque, so
		// trigger(0f) and trigger(90f) differ only in entry angle.
		Func<float, Collider> trigger = angle => {
			FlipCarTrigger t = Make(typeof(BoxCollider), typeof(FlipCarTrigger)).GetComponent<FlipCarTrigger>();
			t.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			t.torqueDirection = new Vector3(0f, 0f, 1f);
			t.deactivateDistance = 10f;
			return t.GetComponent<Collider>();
		};
		Vehicle first = car(), second = car();
		// A collider with no Vehicle, and then a ghost vehicle, must both be ignored: flipping
		// stays false after both reports.
		EngineHost.ReportTrigger(trigger(0f), Make(typeof(BoxCollider)).GetComponent<Collider>());
		first.bGhost = true;
		EngineHost.ReportTrigger(trigger(0f), first.GetComponent<Collider>());
		Assert.False(CollisionManager.flipping);
		first.bGhost = false;
		EngineHost.ReportTrigger(trigger(0f), first.GetComponent<Collider>());
		EngineHost.ReportTrigger(trigger(90f), second.GetComponent<Collider>());
		Assert.True(FlipCarTrigger.inRoll);
		// While the first car rolls, the second is ignored. Assert.Equal uses the exact
		// Vector3.Equals rather than the approximate ==, so any spin at all fails.
		Assert.Equal(Vector3.zero, second.rBody.angularVelocity);
		float straight = first.rBody.angularVelocity.z;
		first.crashed = true;
		EngineHost.Run(0.05f);
		Assert.False(FlipCarTrigger.inRoll || CollisionManager.flipping);
		EngineHost.ReportTrigger(trigger(90f), second.GetComponent<Collider>());
		// Once the crash has ended the first roll, a 90-degree entry must give 1.25 times the
		// 0-degree spin, to three decimals.
		Assert.Equal(1.25f, second.rBody.angularVelocity.z / straight, 3);
	}

	[Fact]
	public void LoopVolumePushesTheCarOntoTheLoopOncePerStep() {
		Vehicle car = Run();
		Transform loops = new GameObject("Loops").transform;
		Func<LoopStickingVolume> loop = () => {
			GameObject go = Make(typeof(MeshCollider));
			go.transform.parent = loops;
			go.AddComponent<MeshFilter>().mesh = new Mesh { normals = new[] { Vector3.up, Vector3.up } };
			return go.AddComponent<LoopStickingVolume>();
		};
		LoopStickingVolume a = loop(), b = loop();
		Collider col = car.GetComponent<Collider>();
		EngineHost.ReportTrigger(a.GetComponent<Collider>(), col);
		// push is the velocity change from a 10000 force held for one fixed step, force times time
		// over mass: a 0.02 s step and a mass of 1000 give 0.2.
		float y = car.rBody.velocity.y, push = 10000f * Time.fixedDeltaTime / car.rBody.mass;
		a.SendMessage("OnTriggerStay", col);
		// A second stay in the same step must add nothing, so y falls by exactly one push.
		a.SendMessage("OnTriggerStay", col);
		Assert.Equal(y - push, car.rBody.velocity.y, 4);
		EngineHost.ReportTrigger(b.GetComponent<Collider>(), col);
		// After entering b and running 0.05 s, a must no longer push while b does: only the volume
		// entered last acts.
		EngineHost.Run(0.05f);
		y = car.rBody.velocity.y;
		a.SendMessage("OnTriggerStay", col);
		Assert.Equal(y, car.rBody.velocity.y);
		b.SendMessage("OnTriggerStay", col);
		Assert.Equal(y - push, car.rBody.velocity.y, 4);
	}

	[Fact]
	public void EffectsPlayFromTheirPool() {
		Host.Boot();
		ParticleSystem fx = FXManager.instance.CreateFX(FXManager.FXType.CoinCollect, new Vector3(1f, 2f, 3f), Quaternion.identity);
		Assert.True(fx.isPlaying && fx.gameObject.activeInHierarchy);
		Assert.Equal(new Vector3(1f, 2f, 3f), fx.transform.position);
		Assert.Equal("FX_Pool", fx.transform.parent.name);
	}

	[Fact]
	public void PoolsReuseTheOldestAndRestoreTheLook() {
		Host.Boot();
		FXManager fxm = FXManager.instance;
		ParticleSystem a = fxm.CreateFX(FXManager.FXType.Spark, Vector3.zero, Quaternion.identity);
		var main = a.main;
		main.startColor = Color.black;
		ParticleSystem b = fxm.CreateFX(FXManager.FXType.Spark, Vector3.zero, Quaternion.identity, new Vector3(0f, 5f, 0f));
		Assert.NotSame(a, b);
		Assert.Equal(5f, b.velocityOverLifetime.y.constantMax);
		// The third spark reuses a, the oldest, and its start colour must no longer be the black
		// set above.
		Assert.Same(a, fxm.CreateFX(FXManager.FXType.Spark, Vector3.zero, Quaternion.identity));
		Assert.NotEqual(Color.black, a.main.startColor.color);
		ObjectPool pool = Make(typeof(ObjectPool)).GetComponent<ObjectPool>();
		pool.prefab = Make();
		pool.size = 2;
		GameObject first = pool.Spawn(Vector3.zero, Quaternion.identity);
		Assert.NotSame(first, pool.Spawn(Vector3.zero, Quaternion.identity));
		Assert.Same(first, pool.Spawn(Vector3.one, Quaternion.identity));
		Assert.Equal(Vector3.one, first.transform.position);
	}

	[Fact]
	public void SpeedoNeedleTurnsWithTheCarsSpeed() {
		Vehicle car = Run();
		Transform needle = HUDManager.instance.transform.Find("Game/Speedo/Needle");
		foreach (float speed in new[] { 0f, 30f, 90f }) {
			car.rBody.velocity = car.transform.forward * speed;
			EngineHost.Step();
			// Repeat(z + 180, 360) - 180 maps the angle into -180..180, so 240 reads as 60 - 180 =
			// -120; the expected values are 120 at rest, 0 at 30 and -120 at 90, to one decimal.
			Assert.Equal(speed == 0f ? 120f : speed == 30f ? 0f : -120f, Mathf.Repeat(needle.localEulerAngles.z + 180f, 360f) - 180f, 1);
		}
	}

	[Fact]
	public void ChosenPowerupShowsOnTheStartButtonAndGoesIntoTheRun() {
		string data = StartRun.NewDataFolder();
		// GameData is a JSON string nested in the PlayerPrefs JSON, with total 500 and lmg 2; its
		// quotes carry both a JSON escape and a C# escape.
		System.IO.File.WriteAllText(data + "/PlayerPrefs.json", "{\"strings\":{\"GameData\":\"{\\\"total\\\":500,\\\"lmg\\\":2}\"}}");
		StartRun run = StartRun.Run(data, "wait 5", "tap HUD/MainMenu/Splash/TapIcon/ControllerButton", "wait 2", "tap HUD/MainMenu/Main/ButtonRow/Start2/Add",
			"wait 1", "tap HUD/PowerupSelectScreen/List/LMG", "wait 1", "screen", "tap HUD/MainMenu/Main/ButtonRow/Start2/Play", "wait 5", "screen", "quit");
		Assert.Contains("HUD/MainMenu/Main/ButtonRow/Start2/Special/LMG: LMG", run.output);
		Assert.Contains("hud Game", run.output);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void InputTiltsAfterACrash() {
		Vehicle car = Run();
		car.Crash("Test");
		EngineHost.SetAxis("Horizontal", -0.5f);
		EngineHost.SetTouch(new Vector2(10f, 10f));
		EngineHost.Run(0.1f);
		Assert.Equal(-0.5f, InputManager.tiltInput);
		Assert.Equal(0f, InputManager.steeringInputValue);
	}

	/// <summary>
	/// True when the points are under 0.01 apart, far looser than the == of these vectors, which
	/// needs them within about 0.00001.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b) {
		return Vector3.Distance(a, b) < 0.01f;
	}

	[Fact]
	public void MenuCameraFollowsTheScreenOrientation() {
		Host.Boot();
		OrientationController oc = GameObject.Find("MenuCamera").GetComponent<OrientationController>();
		Assert.True(Near(oc.portraitXForm.position, oc.transform.position));
		Screen.SetResolution(1920, 1080, true);
		EngineHost.Step();
		Assert.True(Near(oc.landscapeXForm.position, oc.transform.position));
		Assert.Equal(oc.landscapeFOV, oc.GetComponent<Camera>().fieldOfView);
	}

	[Fact]
	public void LayoutTweenPlaysTogglesReversesAndTriggers() {
		EngineHost.Reset();
		GameObject go = Make(typeof(RectTransform), typeof(VerticalLayoutGroup));
		// The object stays inactive while the tween is added and set up, so, as in Unity, its
		// Awake and OnEnable wait until from, to and speed are set.
		go.SetActive(false);
		UILayoutGroupTween tween = go.AddComponent<UILayoutGroupTween>();
		tween.from = new UILayoutGroupTween.LayoutGroupTarget { padding = new RectOffset(0, 0, 20, 20), spacing = new Vector2(0f, 30f) };
		tween.to = new UILayoutGroupTween.LayoutGroupTarget { padding = new RectOffset() };
		tween.speed = 600f;
		go.SetActive(true);
		VerticalLayoutGroup group = go.GetComponent<VerticalLayoutGroup>();
		string states = "";
		// Given 0.5 s each, Play, Toggle, Trigger(true) and Reverse must leave the group at from's
		// values, then to's, from's and to's in turn.
		foreach (Action a in new Action[] { tween.Play, tween.Toggle, () => tween.Trigger(true), tween.Reverse }) {
			a();
			EngineHost.Run(0.5f);
			states += group.padding.top + "/" + group.spacing + " ";
		}
		Assert.Equal("20/30 0/0 20/30 0/0 ", states);
		// Under a pixel a frame, the padding still grows to its target.
		tween.speed = 30f;
		// Starting from 0, padding must reach 20 in 1 s at speed 30; if a frame were 1/60 s, each
		// frame would move it only 0.5.
		tween.Play();
		EngineHost.Run(1f);
		Assert.Equal(20, group.padding.top);
	}

	[Fact]
	public void PivotSpinsPausesOnATapAndRotatesToRest() {
		EngineHost.Reset();
		Pivot pivot = Make(typeof(BoxCollider), typeof(Pivot)).GetComponent<Pivot>();
		pivot.interactable = true;
		pivot.autoSpeed = new Vector2(0f, 1f);
		EngineHost.Run(0.5f);
		Assert.Equal(30f, pivot.transform.eulerAngles.y, 1);
		pivot.SendMessage("OnMouseDown");
		// A press and release with no time between must pause the spin: the angle holds at 30 for
		// the next 0.5 s.
		pivot.SendMessage("OnMouseUp");
		EngineHost.Run(0.5f);
		Assert.Equal(30f, pivot.transform.eulerAngles.y, 1);
		pivot.SendMessage("OnMouseDown");
		EngineHost.Run(0.2f);
		pivot.SendMessage("OnMouseUp");
		// After a 0.2 s hold and with the spin stopped, Rest must turn y to restAngle's 90 within
		// 10 s, to the nearest degree.
		pivot.autoSpeed = Vector2.zero;
		pivot.restAngle = new Vector2(0f, 90f);
		pivot.Rest();
		EngineHost.Run(10f);
		Assert.Equal(90f, pivot.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void LookatAimsAtItsTarget() {
		EngineHost.Reset();
		Lookat look = Make(typeof(Lookat)).GetComponent<Lookat>();
		look.target = Make().transform;
		look.target.position = new Vector3(0f, 0f, -5f);
		EngineHost.Step();
		Assert.True(Near(Vector3.back, look.transform.forward));
		look.useOffset = true;
		// With the offset on, forward must point from the origin to (0,0,-5) + (5,0,5) = (5,0,0),
		// which is right.
		look.offset = new Vector3(5f, 0f, 5f);
		EngineHost.Step();
		Assert.True(Near(Vector3.right, look.transform.forward));
	}

	[Fact]
	public void PathWalkerWalksThePathThenStopsAtTheStart() {
		EngineHost.Reset();
		PathWalker walker = Make(typeof(PathWalker)).GetComponent<PathWalker>();
		walker.path = new[] { Make().transform, Make().transform };
		walker.path[0].position = new Vector3(0f, 0f, 5f);
		walker.path[1].position = new Vector3(5f, 0f, 5f);
		walker.moveSpeed = 10f;
		walker.facingSpeed = 720f;
		bool complete = false;
		walker.onPathComplete = () => complete = true;
		EngineHost.Run(0.2f);
		Assert.True(Near(new Vector3(0f, 0.01f, 2f), walker.transform.position));
		Assert.False(complete);
		// The path is 5 + 5 = 10 long, about 1 s at speed 10, so 2 s more lets the walker finish,
		// hide and return to the origin.
		EngineHost.Run(2f);
		Assert.True(complete);
		Assert.False(walker.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, walker.transform.position);
	}

	[Fact]
	public void FlashBlinksItsItemsEachPeriod() {
		EngineHost.Reset();
		Flash flash = Make(typeof(Flash)).GetComponent<Flash>();
		GameObject on = Make(), off = Make();
		off.SetActive(false);
		flash.items = new System.Collections.Generic.List<GameObject> { on, off };
		int blinks = 0;
		// was holds on's state from the frame before, so blinks counts the changes of on until
		// frame 60, and on every frame on and off must differ.
		for (bool was = true; EngineHost.frameCount < 60; was = on.activeSelf) {
			EngineHost.Step();
			blinks += was != on.activeSelf ? 1 : 0;
			Assert.NotEqual(on.activeSelf, off.activeSelf);
		}
		Assert.InRange(blinks, 3, 4);
	}

	[Fact]
	public void CullingSwitchesOneLayerOfTheCamerasAndLights() {
		EngineHost.Reset();
		CameraCulling cc = Make(typeof(Camera), typeof(CameraCulling)).GetComponent<CameraCulling>();
		LightCulling lc = Make(typeof(Light), typeof(LightCulling)).GetComponent<LightCulling>();
		cc.cameras = new[] { cc.GetComponent<Camera>() };
		lc.lights = new[] { lc.GetComponent<Light>() };
		cc.SetCulling("UI", true);
		lc.SetCulling("UI", true);
		// UI is layer 5, bit 32: culling it clears that bit in both masks, which keep every other
		// bit, so their AND is ~32; restoring layer 5 by number gives -1.
		Assert.Equal(~32, cc.cameras[0].cullingMask & lc.lights[0].cullingMask);
		cc.SetCulling(5, false);
		lc.SetCulling(5, false);
		Assert.Equal(-1, cc.cameras[0].cullingMask & lc.lights[0].cullingMask);
	}

	[Fact]
	public void TwistRotateTurnsWithTwoFingers() {
		EngineHost.Reset();
		TwistRotate twist = Make(typeof(TwistRotate)).GetComponent<TwistRotate>();
		EngineHost.SetTouch(Vector2.zero);
		EngineHost.Step();
		Assert.Equal(0f, twist.transform.localEulerAngles.z);
		EngineHost.SetSecondTouch(new Vector2(-100f, -100f));
		EngineHost.Step();
		// With the first finger at the origin, a second at (-100,-100) must give 45 degrees and
		// moving it to (0,-100) must give 90, the same 45-degree turn the line between the fingers
		// makes, from 225 to 270 degrees.
		Assert.Equal(45f, twist.transform.localEulerAngles.z, 2);
		EngineHost.SetSecondTouch(new Vector2(0f, -100f));
		EngineHost.Step();
		Assert.Equal(90f, twist.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void DontUnloadKeepsItsObjectAcrossSceneLoadsAndLoadingObjectGoesWithTheGameScene() {
		Host.Boot();
		GameObject keep = Make(typeof(DontUnload)), loading = Make(typeof(LoadingObject));
		EngineHost.Step();
		// Both objects must survive loading scene 3; the checks use UnityEngine.Object's bool,
		// which is false once an object is destroyed.
		SceneManager.LoadScene(3);
		Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 5);
		EngineHost.Step();
		Assert.True(keep && loading);
		// Loading scene 2 must destroy the LoadingObject and keep the DontUnload one.
		SceneManager.LoadScene(2);
		Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2, 5);
		EngineHost.Step();
		Assert.True(keep && !loading);
	}

	[Fact]
	public void DebugGraphIsMadeOnDemandAndDebugDropsItsCalls() {
		EngineHost.Reset();
		DebugGraph graph = DebugGraph.GetInstance();
		Assert.Same(graph, DebugGraph.GetInstance());
		graph.AddData(1f);
		UnityEngine.Object.DestroyImmediate(graph.gameObject);
		Assert.True(DebugGraph.GetInstance());
		int n = 0;
		Debug.Log(n++);
		Debug.LogError(n++);
		Debug.Assert(n++ > 0, "never");
		// n stays 0 only if none of the three arguments is evaluated, as happens for C# calls to a
		// [Conditional] method whose symbol is undefined.
		Assert.Equal(0, n);
	}
}
