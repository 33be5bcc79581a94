/*
 * Spins this object by adding a per-axis Euler rotation in every Update that is not paused. Each
 * axis takes its step from one of three sources: an active RotateTo target, the drag speed set in
 * OnMouseDrag, or the larger of the decaying drag speed and autoSpeed. SmoothDamp then lowers the
 * drag speed toward zero, which gives the spin its momentum. When autoSpeed is nonzero, a click
 * released within 0.07 seconds pauses the spin, and a drag or re-enabling the object resumes it.
 */
using UnityEngine;

public class Pivot : MonoBehaviour
{
	public float speed = 20f;
	public float maxSpeed = 300.0f;
	public bool interactable = false;
	public bool horizontal = false;
	public bool vertical = false;
	public float dampTime = 1.0f;
	public Vector2 autoSpeed = Vector2.zero;
	public Vector2 restAngle;

	private Vector2 dir;
	private Vector3 rotSpeed = Vector3.zero;
	private Vector3 rotVelocity;
	private bool dragging = false;
	private bool paused = false;
	private float clickTime;
	private float clickInterval = 0.07f;

    // Target values
    private bool[] targetActive = new bool[2] { false, false };
    private Vector2 target;
    private float targetSpeed = 0;

    void Awake( )
	{
		// Mathf.Sign returns 1 for zero, so an axis with no autoSpeed still gets a direction of
		// +1.
		dir = new Vector2( Mathf.Sign( autoSpeed.x ), Mathf.Sign( autoSpeed.y ) );
	}

	void OnEnable()
	{
		paused = false;
	}

	/// <summary>
	/// Condicion para darle click
	/// </summary>
	void OnMouseDown()
	{
		if( !interactable || Input.touches.Length > 1 )
			return;

        // cancel
        targetActive[0] = targetActive[1] = false;

		clickTime = Time.time;
	}

	void OnMouseUp()
	{
		if( Input.touches.Length > 1 ) return;

        if ( autoSpeed.sqrMagnitude > 0 )
			paused = ( Time.time - clickTime < clickInterval );
	}

	/// <summary>
	/// Arrastre del dedo
	/// </summary>
	void OnMouseDrag()
	{
		if( !interactable || Input.touches.Length > 1 )
			return;

		paused = false;

		if( vertical )
		{
			// Vertical drags turn the object about x and horizontal drags turn it about y. The
			// sign of the last drag becomes the auto-spin direction.
			rotSpeed.x = -Input.GetAxis( "Mouse Y" ) * speed * Mathf.Deg2Rad;
			dir.x = Mathf.Sign( rotSpeed.x );
		}
		if( horizontal )
		{
			rotSpeed.y = -Input.GetAxis( "Mouse X" ) * speed * Mathf.Deg2Rad;
			dir.y = Mathf.Sign( rotSpeed.y );
		}

		dragging = true;
	}

	/// <summary>
	/// De 2 valores, extrae el de mayor valor absoluto
	/// </summary>
	/// <returns>The max.</returns>
	/// <param name="a">Primer valor.</param>
	/// <param name="b">Segundo valor.</param>
	public static float AbsMax( float a, float b )
	{
		return Mathf.Abs( a ) > Mathf.Abs( b ) ? a : b;
	}

	/// <summary>
	/// Actualiza la rotacion
	/// </summary>
	void Update( )
	{
		if( paused ) return;

		transform.rotation = Quaternion.Euler( transform.rotation.eulerAngles + GetInput( ) );

        rotSpeed = Vector3.SmoothDamp(rotSpeed, Vector3.zero, ref rotVelocity, dampTime, maxSpeed);

        // dragging is cleared every frame, so drag speed overrides auto-spin only in frames where
        // OnMouseDrag has set it again.
        dragging = false;
	}

	/// <summary>
	/// Obtiene el input de rotacion
	/// </summary>
	/// <returns>The input.</returns>
	Vector3 GetInput()
	{
		bool drag = dragging && ( Input.touchCount == 1 );

		Vector2 retVal = new Vector2( );

        for (int i = 0; i < 2; i++)
        {
            if (targetActive[i])
            {
                float diff = target[i] - transform.localEulerAngles[i];

                // The difference is wrapped to the shorter way around. For example, target 10 and
                // current 350 give -340, which becomes +20.
                if (Mathf.Abs(diff) > 180)
                    diff -= Mathf.Sign(diff) * 360f;

                if (Mathf.Abs(diff) < 0.01f)
                {
                    targetActive[i] = false;
                }
                else
                {
                    // Each step is proportional to the remaining angle, so the rotation slows as
                    // it nears the target. For example, with 20° remaining, speed 5 and a 0.016 s
                    // frame, the step is 1.6°. An axis stops once it is within 0.01°.
                    retVal[i] = diff * Time.deltaTime * targetSpeed;
                }
            }
            else
            {
                // After a drag, the decaying drag speed wins until its magnitude falls below the
                // auto-spin speed, and then auto-spin takes over in the direction of the last
                // drag.
                retVal[i] = drag ? rotSpeed[i] : AbsMax(rotSpeed[i], autoSpeed[i] * dir[i]);
            }
        }

        return retVal;
    }

    public void RotateTo( Vector2 angles, float speed = 1 )
    {
        target = angles;
        targetActive[0] = targetActive[1] = true;
        targetSpeed = speed;
    }

    public void Rest()
    {
        // Rest turns back to restAngle with a speed factor of 5, much faster than RotateTo's
        // default of 1.
        RotateTo(restAngle, 5.0f);
    }
}
