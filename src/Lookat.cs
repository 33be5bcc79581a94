/*
 * Turns this object toward a target, or toward the target's position plus a world-space offset,
 * when enabled and every LateUpdate after others have moved; a null target leaves its rotation
 * unchanged.
 */
using UnityEngine;

public class Lookat : MonoBehaviour {
	
	public Transform target;
	public bool useOffset;
	public Vector3 offset;

	Transform xForm;
	

	void Awake()
	{
		xForm = transform;
	}

	void OnEnable()
	{
		if(target != null)
		{
			if(useOffset)
			{
				xForm.LookAt(target.position + offset);
			}
			else
			{
				xForm.LookAt(target);
			}
		}
	}

	void LateUpdate ()
	{
		if(target == null)
		{
			return;
		}

		if(useOffset)
		{
			xForm.LookAt(target.position + offset);
		}
		else
		{
			xForm.LookAt(target);
		}
	}
}
