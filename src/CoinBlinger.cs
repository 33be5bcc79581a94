using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin reward effect: a copy of the template child "Bling" (with a Text child) rises from a point
/// in canvasRect's space, then the coin display is refreshed and onFinishedBling fires.
/// </summary>
public class CoinBlinger : MonoBehaviour {
	public static CoinBlinger instance;
	public static event Action onFinishedBling;

	public RectTransform canvasRect;
	Transform template;

	const float DURATION = 0.75f;
	const float RISE = 150f;

	void Awake() {
		instance = this;
		canvasRect = (RectTransform)transform;
		template = transform.Find("Bling");
		template.gameObject.SetActive(false);
	}

	public void SpawnBling(Vector3 localPos, int amount) {
		Transform bling = Instantiate(template, canvasRect);
		bling.localPosition = localPos;
		bling.GetComponentInChildren<Text>(true).text = "+" + amount;
		bling.gameObject.SetActive(true);
		StartCoroutine(Animate(bling, localPos));
	}

	IEnumerator Animate(Transform bling, Vector3 start) {
		for(float t = 0; t < DURATION; t += Time.unscaledDeltaTime) {
			bling.localPosition = start + Vector3.up * (RISE * t / DURATION);
			yield return null;
		}
		Destroy(bling.gameObject);
		CommonScreen.instance.UpdateCoinDisplay();
		if(onFinishedBling != null)
			onFinishedBling();
	}
}
