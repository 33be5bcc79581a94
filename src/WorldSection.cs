using UnityEngine;

/// <summary>
/// A piece of road. Generate lays out the children of "Obstacles" from a seed: each one is shown or not
/// and put in one of three lanes.
/// </summary>
public class WorldSection : MonoBehaviour {
	public float density = 0.5f;
	public float laneWidth = 4f;

	public void Generate(int seed) {
		Transform obstacles = transform.Find("Obstacles");
		if (obstacles == null)
			return;
		System.Random r = new System.Random(seed);
		foreach (Transform t in obstacles) {
			Vector3 p = t.localPosition;
			p.x = (r.Next(3) - 1) * laneWidth;
			t.localPosition = p;
			t.gameObject.SetActive(r.NextDouble() < density);
		}
	}

	public void TearDown() {
		Transform obstacles = transform.Find("Obstacles");
		if (obstacles == null)
			return;
		foreach (Transform t in obstacles)
			t.gameObject.SetActive(false);
	}
}
