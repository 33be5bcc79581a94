/*
 * Tilts this object about its local x axis within the tilt limits, driven by the right stick or by
 * a one-finger or mouse vertical drag inside dragRect. Each Update adds a tilt step to rotationY,
 * clamps it and applies it on top of the starting rotation. After the drag is released, the drag
 * speed eases toward zero, or drops at once if lerping is off. Nothing moves while blockingObject
 * is active, and touches with two or more fingers freeze the drag.
 */
using UnityEngine;

public class VerticalPivot : MonoBehaviour
{
    public GameObject blockingObject;
    public float initAngle;
    public float cameraTopLimit;
    public float cameraBottomLimit;
    public float thresholdTop;
    public float thresholdBottom;
    public float moveSpeed;
    public float rotationSpeed;
    public float lerpSpeed;
    public bool useLerping = true; 

    public float minimumTilt = -30F;
    public float maximumTilt = 30F;
    private float holdTimer = 0F;
    private float yaxis = 0F;
    private float speed = 0.0f;
    private float rotationY = 0F;

    private Quaternion originalRotation;

    private int lastTouch;


    private Transform xForm;

    public RectTransform dragRect; 
    private Canvas  canvas; 


    void Awake()
    {
        xForm = transform;
        canvas = GameObject.Find( "Canvas" ).GetComponent< Canvas >( );
    }

    void OnEnable()
    {
        // OnEnable runs before the first Start, so originalRotation includes initAngle and every
        // tilt is measured from it.
        xForm.localEulerAngles = new Vector3(initAngle, 0, 0);
    }

    void Start()
    {
        originalRotation = xForm.localRotation;
    }

    void Update()
    {
        if ( blockingObject != null && blockingObject.activeSelf )
            return;

        if ( Mathf.Abs( Gamepad.GetAxis( Gamepad.Axis.R_JOYSTICK_Y ) ) > 0.2f )
        {
            rotationY += Gamepad.GetAxis( Gamepad.Axis.R_JOYSTICK_Y ) * -rotationSpeed * 0.8f;
            // rotationY is clamped between -maximumTilt and -minimumTilt, so -30 to 30 with the
            // defaults. Because it turns about Vector3.left, a positive rotationY tilts the object
            // opposite to a positive x rotation.
            rotationY = ClampAngle( rotationY, -maximumTilt, -minimumTilt );
            Quaternion yQuaternion = Quaternion.AngleAxis( rotationY, Vector3.left );
            xForm.localRotation = originalRotation * yQuaternion;
        }

        // After a multi-touch, the else branch sets lastTouch to the current count. When one
        // finger lifts, one frame passes with speed 0 before the single-finger drag resumes.
        if ((Input.touchCount < 2) && (lastTouch < 2))
        {
            // The current speed is applied every frame, drag or not. For example, a speed of 0.5
            // with rotationSpeed 2 changes rotationY by -0.8.
            rotationY += speed * -rotationSpeed * 0.8f;
            rotationY = ClampAngle(rotationY, -maximumTilt, -minimumTilt);
            Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);
            xForm.localRotation = originalRotation * yQuaternion;

            if (Input.touchCount == 0)
            {
                lastTouch = 0;
            }

            if (Input.GetMouseButton(0))
            {
                // Counts frames held inside dragRect; the drag steers only after more than 3,
                // so taps do not tilt. Held outside it, the drag ends and the speed eases off.
                if( !( dragRect.GetScreenRect( canvas ).Contains( Input.mousePosition ) ) )
                    holdTimer = 0;
                else
                    holdTimer = holdTimer + 1;
            }
            
            if (Input.GetMouseButton(0) && holdTimer > 3)
            {
                yaxis = -Input.GetAxis("Mouse Y");
                speed = yaxis;
            }
            else
            {
                if (useLerping)
                {
                    // While not dragging, the speed keeps decaying toward zero each frame at a
                    // rate of lerpSpeed times the frame time, which gives the tilt its coasting.
                    speed = Mathf.Lerp(speed, 0, Time.deltaTime * lerpSpeed);
                }

                else
                {
                    speed = 0;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Releasing the button resets the hold count, so the next press must again be held
                // for more than 3 frames inside dragRect.
                holdTimer = 0.0f;
            }
        }

        else
        {
            lastTouch = Input.touchCount;
            speed = 0;
        }
    }

    /// <summary>
    /// Shifts the angle by 360 at most once when it lies beyond ±360, then clamps it to the range
    /// min to max.
    /// </summary>
    private static float ClampAngle( float angle, float min, float max )
    {
        if ( angle < -360F )
        {
            angle += 360F;
        }
        if ( angle > 360F )
        {
            angle -= 360F;
        }
        return Mathf.Clamp( angle, min, max );
    }
}
