// The prefabs the game loads by resource path, and those a scene wires into serialized fields.
using System;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Scenes.Register calls Register before any scene, so scene builders can read these fields.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// These fields are null until Register has run.
	/// </summary>
	public static GameObject armorEffectsPrefab, missileLauncherPrefab, LMGPrefab, gunPrefab, cameraManagerPrefab,
		UIVehiclePrefab, sectionPrefab, coinPresentObj, effectPrefab;

	/// <summary>
	/// Prefab registers its object under a resource path so it can be loaded by path. Asset only
	/// returns the object, and a field here keeps it.
	/// </summary>
	public static void Register() {
		foreach (VehicleInfo v in VehicleInfoSet.instance.data)
			Prefab(v.prefab, BuildVehicle);
		// Counted once. Each driver gets Costume0 up to Costume(n-1) renderers, one for each
		// costume.
		int costumes = CostumeInfoSet.instance.data.Length;
		foreach (DriverInfoSet.DriverInfo d in DriverInfoSet.instance.data)
			Prefab(d.prefab, go => {
				Add<Driver>(go);
				for (int i = 0; i < costumes; i++)
					Add<MeshRenderer>(go.transform, "Costume/Costume" + i);
				Add<Costume>(go.transform, "Costume");
			});
		Prefab(Global.ResourceRoot + "/Intro", go => {
			Add<IntroController>(go).roadTranslateSpeed = 24f;
			Add<WorldSection>(go.transform, "BackgroundMountains");
		});
		// The intro road piece is 40 units long and has no obstacles.
		Prefab(Global.ResourceRoot + "/IntroRoadSection", go => Section(go, 40f, 0));
		effectPrefab = Asset("Effect", go => {
			Add<ParticleSystem>(go);
			Add<ParticleSystemRenderer>(go);
		});
		// Every crash effect except None gets its own prefab under CrashEffects, named after the
		// enum value.
		foreach (CrashEffect.Effect e in Enum.GetValues(typeof(CrashEffect.Effect)))
			if (e != CrashEffect.Effect.None)
				Prefab(Global.ResourceRoot + "/CrashEffects/" + e, go => Add<ParticleSystem>(go.transform, "Particles"));
		// With a length of 50 and 3 obstacles, the obstacles stand at z = 12.5, 25 and 37.5.
		sectionPrefab = Asset("Section", go => Section(go, 50f, 3));
		armorEffectsPrefab = Asset("ArmorEffects", go => {
			Add<ArmorEffectsController>(go);
			Add<MeshRenderer>(go.transform, "Plates");
		});
		missileLauncherPrefab = Asset("MissileLauncher", go => Add<MeshRenderer>(go));
		// The casing is kept only in a local, as the LMG's ObjectPool prefab.
		GameObject casing = Asset("Casing", go => Add<MeshRenderer>(go));
		// The build lambda runs inside Asset at once, so gunPrefab is set before the LMG lambda
		// reads it.
		gunPrefab = Asset("MachineGun", go => {
			MachineGun gun = Add<MachineGun>(go);
			gun.muzzleFlash = Inactive(Node(go.transform, "MuzzleFlash"));
			gun.casingEject = Node(go.transform, "CasingEject").transform;
			Add<AE_DisableObject>(go);
			// At 0.3 seconds into "Retract", the animation event calls DisableObject.
			// AE_DisableObject sits on the same object.
			Add<Animator>(go).AddEvent("Retract", 0.3f, "DisableObject");
		});
		LMGPrefab = Asset("LMG", go => {
			LightMachineGuns lmg = Add<LightMachineGuns>(go);
			lmg.gunPrefab = gunPrefab;
			lmg.bulletTravelMask = LayerMask.GetMask("Default");
			Add<ObjectPool>(go).prefab = casing;
			Inactive(Node(go.transform, "LMG_Base"));
		});
		cameraManagerPrefab = Asset("CameraManager", go => {
			go.tag = "MainCamera";
			Add<Camera>(go);
			Add<AudioListener>(go);
			Add<CameraManager>(go);
		});
		UIVehiclePrefab = Asset("UIVehicle", go => Inactive(Node(go.transform, "VehicleRoot/CarCrate")));
		coinPresentObj = Asset("Present", go => {
			Add<AE_SendMessage>(go);
			// At 1.5 seconds into "Open", the event calls SendToReciever with "OpenPresent".
			Add<Animator>(go).AddEvent("Open", 1.5f, "SendToReciever", "OpenPresent");
			Add<AudioSource>(go.transform, "Audio");
		});
	}

	/// <summary>A prefab asset that no script loads by path (a scene's serialized field holds it).</summary>
	static GameObject Asset(string name, Action<GameObject> build) {
		// The using block ends the asset scope even if build throws.
		using (EngineHost.AssetScope()) {
			GameObject go = new GameObject(name);
			build(go);
			return go;
		}
	}

	/// <summary>A road piece: EndPoint at local z = length, and obstacles that Generate lays out.</summary>
	static void Section(GameObject go, float length, int obstacles) {
		Add<WorldSection>(go);
		Node(go.transform, "EndPoint").transform.localPosition = new Vector3(0f, 0f, length);
		for (int i = 0; i < obstacles; i++) {
			BoxCollider c = Add<BoxCollider>(go.transform, "Obstacles/Obstacle" + i);
			// Obstacle i sits at length * (i + 1) / (obstacles + 1), which splits the section into
			// equal gaps.
			c.transform.localPosition = new Vector3(0f, 0.5f, length * (i + 1) / (obstacles + 1));
			c.size = new Vector3(2f, 1f, 1f);
		}
	}

	/// <summary>
	/// Parallel to offsets: points[i] is placed at offsets[i], so the two arrays must stay the same
	/// length and order.
	/// </summary>
	static readonly string[] points = {
		"Body/CamTarget", "Body/CockpitCameraPosition", "Body/Weapons/Launcher_Ref",
		"Body/Weapons/LMG_Ref/MachineGun_ref_L", "Body/Weapons/LMG_Ref/MachineGun_ref_R"
	};
	static readonly Vector3[] offsets = {
		new Vector3(0f, 1f, 0f), new Vector3(0f, 1.2f, 0.2f), new Vector3(0f, 1f, -1f),
		new Vector3(-0.6f, 0.8f, 0.5f), new Vector3(0.6f, 0.8f, 0.5f)
	};

	/// <summary>A vehicle: body, mesh, weapon mounts, camera points, shield FX, wheels and abilities.</summary>
	static void BuildVehicle(GameObject go) {
		go.layer = LayerMask.NameToLayer("Vehicle");
		Vehicle v = Add<Vehicle>(go);
		v.rBody = Add<Rigidbody>(go);
		v.rBody.mass = 1500f;
		// Stands in for the ground under the wheels (no collisions here): the parked car's bumps can't sink it.
		v.rBody.constraints = RigidbodyConstraints.FreezePositionY;
		Add<BoxCollider>(go);
		Add<MeshRenderer>(go.transform, "Body/Mesh/Body");
		for (int i = 0; i < points.Length; i++)
			Node(go.transform, points[i]).transform.localPosition = offsets[i];
		// The shield mesh starts hidden.
		Inactive(Add<MeshRenderer>(go.transform, "Body/FX/ShieldFX/ShieldMesh").gameObject);
		Add<ParticleSystem>(go.transform, "Body/FX/ShieldFX/Particle System");
		v.wheels = new Vehicle.Wheel[4];
		for (int i = 0; i < 4; i++) {
			Transform w = Add<MeshRenderer>(go.transform, "Body/Mesh/Wheel" + i).transform;
			// Even indices go to the left (x = -0.8) and indices 0 and 1 to the front (z = 1.3).
			// For example, wheel 3 sits at (0.8, 0.4, -1.3).
			w.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.4f, i < 2 ? 1.3f : -1.3f);
			v.wheels[i] = new Vehicle.Wheel { wheelMeshxForm = w };
		}
		Add<VehicleAbilityManager>(go.transform, "Abilities");
	}
}
