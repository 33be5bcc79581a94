// Scene 3: the garage, where the chosen vehicle stands on CarSelection under the vehicle and costume screens.
using UnityEngine;
using static SceneKit;

/// <summary>
/// Registered as scene 3 by Scenes.Register.
/// </summary>
public static class GarageScene
{
	public static void Build() {
		Camera cam = Add<Camera>(null, "Main Camera");
		cam.tag = "MainCamera";
		// The camera is a root, so its world position equals its local one.
		cam.transform.position = new Vector3(0f, 2f, -6f);

		GameObject car = Node(null, "CarSelection");
		CarSelection sel = Add<CarSelection>(car);
		sel.spawnPoint = Node(car.transform, "SpawnPoint").transform;
		sel.powerupRoot = Node(car.transform, "Powerups");
		// Copies of the prefab assets from Prefabs.Register, so that must run first. Both guns are
		// copies of the same gunPrefab.
		sel.launcher = Copy(Prefabs.missileLauncherPrefab, car, "Launcher");
		sel.lmg_left = Copy(Prefabs.gunPrefab, car, "LMG_L");
		sel.lmg_right = Copy(Prefabs.gunPrefab, car, "LMG_R");
		sel.armorEffects = Copy(Prefabs.armorEffectsPrefab, car, "ArmorEffects");
		sel.secretCarMat = Resources.Load<Material>(Global.ResourceRoot + "/Materials/SecretCar");

		Transform ui = Node(null, "CustomizationManager", true).transform;
		foreach (string screen in new[] { "VehicleScreen", "CostumeScreen" }) {
			// The screens start inactive. VehicleScreen and CostumeScreen later land on these same
			// nodes, because Node finds them by name.
			Transform s = Inactive(Node(ui, screen)).transform;
			Label(s, "Name");
			Node(s, "Locked");
			foreach (string b in new[] { "Select", "Prev", "Next" })
				Button(s, b, b);
		}
		Add<VehicleScreen>(ui, "VehicleScreen");
		Add<CostumeScreen>(ui, "CostumeScreen");
		foreach (string b in new[] { "Vehicles", "Costumes", "Back" })
			Button(ui, b, b);
		Add<CustomizationManager>(ui, null);
	}

	static GameObject Copy(GameObject prefab, GameObject parent, string name) {
		// Object.Instantiate names a copy with a "(Clone)" suffix, so the name is set afterwards.
		GameObject go = Object.Instantiate(prefab, parent.transform);
		go.name = name;
		return go;
	}
}
