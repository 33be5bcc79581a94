using UnityEngine;

/// <summary>
/// Driver outfits: child i of this object is costume i; SetCostume shows one (child 0 when out of range).
/// </summary>
public class Costume : MonoBehaviour {
	public void SetCostume(int index) {
		int n = transform.childCount;
		if (index < 0 || index >= n)
			index = 0;
		for (int i = 0; i < n; i++)
			transform.GetChild(i).gameObject.SetActive(i == index);
	}
}
