using UnityEngine;

/// <summary>Plays UI sound effects and the music; the sound setting is kept in PlayerPrefs "Sound".</summary>
public class AudioManager : MonoBehaviour {
	public enum SoundType { UI_Select, UI_Button_Back, UI_WooshIn, PresentAwardMedium, PresentAwardLarge }

	public static AudioManager instance;

	AudioSource effects;
	AudioSource music;

	void Awake() {
		instance = this;
		effects = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		AudioListener.volume = IsSoundEnabled() ? 1f : 0f;
	}

	/// <summary>Clips load from Resources "Audio/&lt;SoundType&gt;".</summary>
	public void PlaySoundEffect(SoundType type) {
		effects.PlayOneShot(Resources.Load<AudioClip>("Audio/" + type));
	}

	/// <summary>Starts the looping music clip "Audio/Music" after delay seconds.</summary>
	public void StartMusic(float delay) {
		music.clip = Resources.Load<AudioClip>("Audio/Music");
		Invoke("PlayMusic", delay);
	}

	void PlayMusic() {
		music.Play();
	}

	public bool IsSoundEnabled() {
		return PlayerPrefs.GetInt("Sound", 1) != 0;
	}

	public void EnableSound(bool on) {
		PlayerPrefs.SetInt("Sound", on ? 1 : 0);
		PlayerPrefs.Save();
		AudioListener.volume = on && !GameManager.muted ? 1f : 0f;
	}
}
