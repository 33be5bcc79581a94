using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Costume crash effects: one instance of each is made per scene and played where the player crashes.
/// </summary>
public static class CrashEffect {
	public enum Effect { None, Confetti, Coins, Fireworks, Lightning }

	static Dictionary<Effect, GameObject> instances = new Dictionary<Effect, GameObject>();

	public static void LoadInstances() {
		instances.Clear();
		foreach (Effect e in Enum.GetValues(typeof(Effect))) {
			GameObject prefab = e == Effect.None ? null : Resources.Load<GameObject>(Global.ResourceRoot + "/CrashEffects/" + e);
			if (prefab == null)
				continue;
			GameObject g = UnityEngine.Object.Instantiate(prefab);
			g.SetActive(false);
			instances[e] = g;
		}
	}

	public static void Play(Effect e, Vector3 pos) {
		GameObject g;
		if (!instances.TryGetValue(e, out g) || g == null)
			return;
		g.transform.position = pos;
		g.SetActive(true);
		foreach (ParticleSystem ps in g.GetComponentsInChildren<ParticleSystem>())
			ps.Play();
	}
}
