using System.Collections.Generic;
using UnityEngine;

public class Flash : MonoBehaviour {

	public List<GameObject> items;

	public float timePeriod = 0.25f;
	private float timer;
	
	private void Start ()
	{
		// A random starting phase keeps several Flash objects from blinking in step.
		timer = (float) new System.Random().NextDouble() * timePeriod;
	}
	// Update is called once per frame
	void Update () {
		// Toggle the on-ness of the light
		timer += Time.deltaTime;
		if (timer >= timePeriod) {
			// Subtracting the period instead of resetting keeps the rhythm steady when a frame
			// overshoots.
			timer -= timePeriod;
			
			for (int i=0; i<items.Count; i++) {
				GameObject item = items[i];
				item.SetActive(!item.activeSelf);
			}
		}
	}
}
