using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>In-process runs through the start's scene list, for tests that read the game's state.
/// The engine and the game keep static state, so these tests share one collection and run one at a time.</summary>
public static class Host
{
	static bool registered;

	/// <summary>A fresh engine over a data folder (a new one by default), the save loaded, and scene 0
	/// played until the game scene's menu is up.</summary>
	public static void Boot(string data = null) {
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(data ?? StartRun.NewDataFolder());
		if (!registered) {
			Scenes.Register();
			registered = true;
		}
		GameData.Load();
		typeof(StartScreen).GetField("showSplash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
		SceneManager.LoadScene(0);
		RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2 && HUDManager.instance != null, 30);
	}

	/// <summary>Steps frames until the condition holds; fails after the given seconds of game time.</summary>
	public static void RunUntil(Func<bool> condition, float seconds) {
		for (int frames = (int)(seconds * 60); !condition(); frames--) {
			Assert.True(frames > 0, "timed out");
			EngineHost.Step();
		}
	}
}

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
