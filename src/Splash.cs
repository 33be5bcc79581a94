/*
 * Runs the boot splash: it loads the save and globals, then in parallel initialises bundles,
 * preloads world data and loads the skybox while the splash animation and a delayed sound play.
 * The next scene loads in the background with activation held back until the skybox has loaded and
 * LoadNextScene has marked the animation done. The object survives the scene change and destroys
 * itself once a scene other than build index 0 loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Splash : MonoBehaviour
{
	public int nextScene;

	private bool animComplete;
	private bool bundlesInited;
	private bool skyboxLoaded;
	AsyncOperation sceneLoad;
	AudioSource sound;

	Animator animator;

	void Awake() {
		animator = GetComponent<Animator>();
		animator.enabled = false;

		sound = GetComponentInChildren<AudioSource>();
		StartCoroutine(DelayedSound());

		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void Start() {
		Analytics.OpenScreen("Splash");

		GameManager.LoadSaveGame();
		BrakesGlobal.Create();

		animator.enabled = true;

		StartCoroutine(LoadBundles());
		StartCoroutine(LoadScene());

		SkyboxRenderer.LoadFromResources(-1, true, () => { skyboxLoaded = true; });
	}

	IEnumerator LoadBundles() {
		if (BrakesBundleManager.IsReady()) {
			bundlesInited = true;
		}

		yield return BrakesBundleManager.InitAsync();
		bundlesInited = true;
	}

	IEnumerator DelayedSound() {
		System.DateTime time = System.DateTime.UtcNow;

		ResourceRequest request = Resources.LoadAsync(Global.ResourceRoot + "/SplashAudio");
		yield return request;
		sound.clip = request.asset as AudioClip;

		//just artificially delay the time a bit to make sure the sound isnt too early
		//to really sync it up would ideally be best achieved by configuring in the animation itself
        float seconds = (float)(System.DateTime.UtcNow - time).TotalMilliseconds * 0.001f;
        // Waits out the rest of 1.5 s counted from the start of loading: if the clip took 0.4 s to
        // load, it waits 1.1 s.
        yield return new WaitForSeconds(1.5f - seconds);

		sound.Play();
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {

		if (scene.buildIndex != 0) {
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Destroy(gameObject);
		}
	}

	public void LoadNextScene() {
		animComplete = true;
		if (sceneLoad != null) {
			sceneLoad.allowSceneActivation = true;
		}
	}

	IEnumerator LoadScene() {
		GameManager.ConfigureNextScene(true);
		yield return null;

		yield return StartCoroutine(WorldBuilder.PreloadAsync());

		yield return null;
			
		while (!bundlesInited) { yield return null; }
	
		sceneLoad = SceneManager.LoadSceneAsync(nextScene);
		sceneLoad.allowSceneActivation = false;

		while (!skyboxLoaded) { yield return null; }

		// If the animation has already finished, the scene activates now; otherwise LoadNextScene
		// releases it later.
		sceneLoad.allowSceneActivation = animComplete;
	}
}
