using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The missions screen: the current rank and its three missions, each done or with its progress.
/// </summary>
public class MissionsScreen : MonoBehaviour {
	void OnEnable() {
		transform.Find("Rank").GetComponent<Text>().text = Translation.Format("missions.rank", MissionsSystem.GetRank());
		for (int i = 0; i < 3; i++) {
			transform.Find("Mission" + i).GetComponent<Text>().text = MissionsSystem.Describe(i);
		}
	}
}
