// Scene 0: the splash animation, which hands over to scene 2 when its clip ends.
using UnityEngine;
using static SceneKit;

public static class SplashScene
{
	public static void Build() {
		GameObject splash = Node(null, "Splash");
		Add<Splash>(splash).nextScene = 2;
		Add<Animator>(splash).AddEvent("", 3f, "LoadNextScene");
		Add<AudioSource>(splash.transform, "Audio");
	}
}
