/*
 * Pushes a vehicle inside this trigger along the reverse of the mesh's average world normal, which
 * is fixed at Awake, at most once per physics step. Only the volume whose sibling index was
 * entered last pushes, since currentForceMeshIndex is shared by every instance.
 */
using UnityEngine;

public class LoopStickingVolume : MonoBehaviour {

	public static int currentForceMeshIndex = -1;
	int siblingIndex;
	bool processedStay;
	Vector3 normalAverage = new Vector3(0,0,0);
	Rigidbody carRB;

	void Awake()
	{
		siblingIndex = transform.GetSiblingIndex();

		Vector3[] normals = GetComponent<MeshFilter>().mesh.normals;		
		foreach (Vector3 normal in normals ) {
			normalAverage -= transform.TransformDirection( normal );
		}
		
		normalAverage /= normals.Length;
		normalAverage.Normalize(); 
	}



	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer != LayerMask.NameToLayer("Vehicle"))
		{
			return;
		}
		
		carRB = col.GetComponentInParent<Rigidbody>();
		currentForceMeshIndex = siblingIndex;
	}


	void OnTriggerStay(Collider col)
	{
		if(col.gameObject.layer != LayerMask.NameToLayer("Vehicle"))
		{
			return;
		}

		if(currentForceMeshIndex != siblingIndex)
		{
			return;
		}

		if(processedStay)
		{
			return;
		}

		// The force uses the default force mode, 10000 along a unit direction, and FixedUpdate
		// clears the flag for the next step.
		carRB.AddForce(normalAverage * 10000);
		processedStay = true;
	}

	void FixedUpdate()
	{
		processedStay = false;
	}
}
