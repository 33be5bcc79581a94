// The build list: the scenes by index, and the prefabs and assets they load.
using UnityEngine;

public static class Scenes
{
	public static void Register() {
		Prefabs.Register();
		EngineHost.RegisterScene(0, "Splash", SplashScene.Build);
		EngineHost.RegisterScene(2, "Game", GameScene.Build);
		EngineHost.RegisterScene(3, "Garage", GarageScene.Build);
		EngineHost.RegisterScene(4, "Shop", ShopScene.Build);
	}
}
