using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Up to size instances of one prefab; when all are out, the oldest is reused.
/// </summary>
public class ObjectPool : MonoBehaviour {
	public GameObject prefab;
	public int size = 8;

	List<GameObject> items = new List<GameObject>();
	int next;

	public GameObject Spawn(Vector3 pos, Quaternion rot) {
		if (prefab == null)
			return null;
		GameObject g;
		if (items.Count < size) {
			g = Instantiate(prefab, pos, rot);
			items.Add(g);
		} else {
			g = items[next];
			next = (next + 1) % size;
			g.SetActive(false);
			g.transform.position = pos;
			g.transform.rotation = rot;
		}
		g.SetActive(true);
		return g;
	}
}
