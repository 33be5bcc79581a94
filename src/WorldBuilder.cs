/*
 * Streams road sections. StartBuild clears the old ones, takes the theme's cached or freshly
 * loaded prefab, seeds a random generator from the replay seed and starts at this transform. Build
 * puts each new section at the previous one's EndPoint until the next start is buildAhead units
 * ahead of the followed transform. It also removes front sections once they are keepBehind units
 * behind. The static prefab cache outlives instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays road sections end to end ahead of the followed transform and removes those far behind.
/// A theme's section prefab is Resources "Brakes/Sections/&lt;theme index&gt;"; sectionPrefab is the fallback.
/// </summary>
public class WorldBuilder : MonoBehaviour {
	public static WorldBuilder instance;

	public GameObject sectionPrefab;
	public float buildAhead = 200f;
	public float keepBehind = 60f;

	static Dictionary<int, GameObject> themeSections = new Dictionary<int, GameObject>();

	List<WorldSection> sections = new List<WorldSection>();
	Transform follow;
	GameObject prefab;
	System.Random random;
	Vector3 nextPos;
	Quaternion nextRot;

	void Awake() {
		instance = this;
	}

	static string SectionPath(int theme) {
		return Global.ResourceRoot + "/Sections/" + theme;
	}

	public void StartBuild(Transform followThis) {
		CleanUpScene();
		int theme = ThemeInfo.currentIndex;
		GameObject themed;
		if (!themeSections.TryGetValue(theme, out themed))
			themeSections[theme] = themed = Resources.Load<GameObject>(SectionPath(theme));
		prefab = themed != null ? themed : sectionPrefab;
		// The same replay seed gives the same sequence of section seeds, and so the same obstacle
		// layout.
		random = new System.Random(BrakesReplayManager.seed);
		nextPos = transform.position;
		nextRot = transform.rotation;
		follow = followThis;
		Build();
	}

	void Update() {
		if (follow != null)
			Build();
	}

	void Build() {
		// The distance ahead is measured along the next section's forward, so a sideways offset
		// does not count; the cap of 100 limits the section count.
		while (sections.Count < 100 && Vector3.Dot(nextPos - follow.position, nextRot * Vector3.forward) < buildAhead) {
			WorldSection s = Instantiate(prefab, nextPos, nextRot, transform).GetComponent<WorldSection>();
			s.Generate(random.Next());
			sections.Add(s);
			Transform end = s.transform.Find("EndPoint");
			nextPos = end.position;
			nextRot = end.rotation;
		}
		while (sections.Count > 1) {
			Transform end = sections[0].transform.Find("EndPoint");
			// The front section stays until the follower is keepBehind units past its EndPoint,
			// and the last remaining section is never removed here.
			if (Vector3.Dot(follow.position - end.position, end.forward) < keepBehind)
				break;
			Remove(sections[0]);
		}
	}

	void Remove(WorldSection s) {
		sections.Remove(s);
		s.TearDown();
		Destroy(s.gameObject);
	}

	public void CleanUpScene() {
		follow = null;
		while (sections.Count > 0)
			Remove(sections[0]);
	}

	public static void ThemeTearDown() {
		themeSections.Clear();
	}

	public static void UnloadSectionMeshes(int theme) {
		themeSections.Remove(theme);
	}

	/// <summary>Loads the current theme's section prefab in the background.</summary>
	public static IEnumerator PreloadAsync() {
		int theme = ThemeInfo.currentIndex;
		if (themeSections.ContainsKey(theme))
			yield break;
		ResourceRequest r = Resources.LoadAsync<GameObject>(SectionPath(theme));
		yield return r;
		themeSections[theme] = r.asset as GameObject;
	}
}
