using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// After a run, offers a free trial of a vehicle the player does not own.
/// </summary>
public class VehicleTrialScreen : MonoBehaviour {
	static int offer = -1;
	static bool declined;

	/// <summary>
	/// Picks a vehicle to offer; false when no trial can be offered.
	/// </summary>
	public static bool SetupTrialOffer() {
		offer = -1;
		if (declined || !GameData.IsTrialAvailable()) {
			return false;
		}
		List<int> candidates = new List<int>();
		foreach (VehicleInfo v in VehicleInfoSet.instance.data) {
			if (!v.available_secret && !GameData.GetVehicleAvailable(v.index)) {
				candidates.Add(v.index);
			}
		}
		if (candidates.Count == 0) {
			return false;
		}
		offer = candidates[Random.Range(0, candidates.Count)];
		return true;
	}

	void Awake() {
		transform.Find("Accept").GetComponent<Button>().onClick.AddListener(() => {
			Analytics.FreeTrial(offer, true);
			GameData.StartTrial(offer);
			GameData.SetVehicle(offer);
			GameData.Save();
			GameManager.instance.Restart(true);
		});
		transform.Find("Decline").GetComponent<Button>().onClick.AddListener(() => {
			Analytics.FreeTrial(offer, false);
			declined = true;
			GameManager.instance.Restart(false, true);
		});
	}

	void OnEnable() {
		if (offer >= 0) {
			transform.Find("Name").GetComponent<Text>().text = VehicleInfoSet.instance.data[offer].label;
		}
	}
}
