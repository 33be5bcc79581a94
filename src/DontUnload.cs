using UnityEngine;

/* Used to keep loaded asset bundles valid, even when changing scenes. */
public class DontUnload : MonoBehaviour {

	/* Use this for initialization */
	void Start () {

		// Keeps this object across scene loads so what it holds is not destroyed.
		DontDestroyOnLoad(this.gameObject);
	}
	
}
