using UnityEngine;

public class TwistRotate : MonoBehaviour
{
    public float rotationScale = 1.0f;

	private Transform xForm;

	private Vector2 touchDelta;

	// Use this for initialization
	void Awake ()
	{
		xForm = transform;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.touchCount < 2)
			return;

		touchDelta = Input.GetTouch(0).position - Input.GetTouch(1).position;
		// Angle of the line between the two touches from Atan2, in degrees (-180..180), scaled by
		// rotationScale.
		float angle = Mathf.Atan2(touchDelta.y, touchDelta.x) * Mathf.Rad2Deg;

		xForm.localEulerAngles = new Vector3(0, 0, angle * rotationScale);
	}
}
