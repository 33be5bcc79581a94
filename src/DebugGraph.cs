/*
 * Holds a lazily created singleton component for graph data.
 */
using UnityEngine;

public class DebugGraph : MonoBehaviour
{
	private static DebugGraph instance = null;
	public static DebugGraph GetInstance() {
		// Unity's bool test also treats a destroyed instance as missing, and AddComponent runs
		// Awake at once, which sets instance before the return.
		if (!instance) {
			GameObject go = new GameObject("DebugGraph");
			go.AddComponent<DebugGraph>();
		}
		return instance;
	}
	
	private static Material lineMaterial;
	
	public float shadowOffset = 1;
	public float SHADE_SCALE = 5;
	
	public void AddData(float sample, int dataSet = 0) {
	}
	
	void Awake() {
		instance = this;
	}
	
	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}
	
}
