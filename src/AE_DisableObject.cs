using UnityEngine;

/// <summary>
/// Animation-event helper: the event calls DisableObject to hide theObject.
/// </summary>
public class AE_DisableObject : MonoBehaviour {
	public GameObject theObject;

	public void DisableObject() {
		if (theObject != null)
			theObject.SetActive(false);
	}
}
