/*
 * Drives an orbit camera for a screenshot screen. The Pivot child carries pitch, yaw and roll, and
 * the Camera child sits behind it at a local offset, with its own pan rotation and field of view.
 * Each Update takes input from one source: the right stick when a gamepad is in use, the mouse in
 * the editor, or touch otherwise. For touch, a two-finger pinch rolls, zooms and pans, and a
 * one-finger drag orbits. CollisionTest then pulls the camera in front of anything the ray behind
 * the pivot hits. Start hides the listed objects and deactivates this object, and each later
 * enable resets the view.
 */
using UnityEngine;

public class ScreenShotCameraController : MonoBehaviour
{
    public GameObject[]	disableOnStartObjects;

    Transform			xForm;
    /// <summary>
    /// Static, so other code can reach the screenshot camera's transform; Awake sets it, so it
    /// points at the most recently awakened instance.
    /// </summary>
    public static Transform		camXForm;
    Camera				cam;

    float				defaultFov;

    // rotation
    float				pitch;
    float				yaw;
    float				roll;

    // collision test
    public LayerMask	collisionMask;
    Vector3				currentOffset;
    RaycastHit			hit;

    // pinch support
    bool				pinchGesture;
    Vector2				startPinchVector;
    float				startPinchVectorMag;
    Vector2				lastPinchCenter;

    Vector3				camPanEuler = Vector3.zero;
    float				startRoll;
    float				startFOV;

    // drag gesture
    bool				dragGesture;
    Vector2				lastDragVector;
    Vector2 lastMPos;

    // width of region where drag rotation starts
    const float			rotGestureWidth = 25.0f;

    // public vars
    public float		minFOV = 25.0f;
    public float		maxFOV = 90.0f;
    public float		rotationSpeed = 1;
    public float		cameraZOffset = 8;
    public float		cameraZCollisionBuffer = 1.0f;
    public float		cameraYCollisionBuffer = 0.25f;

    void Awake ()
    {
        xForm = transform.Find("Pivot");
        cam = xForm.Find("Camera").GetComponent< Camera >();

        defaultFov = cam.fieldOfView;

        camXForm = cam.transform;
        // The camera is placed cameraZOffset behind the pivot and raised by the vertical buffer,
        // the same shape CollisionTest keeps each frame.
        currentOffset = new Vector3(0, cameraYCollisionBuffer, -cameraZOffset);
        camXForm.localPosition = currentOffset;
    }

    void Start ()
    {
        foreach( GameObject gObj in disableOnStartObjects )
            gObj.SetActive(false);

        // The object switches itself off after its first Start, so the controller stays idle until
        // it is enabled again.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        ResetCamera();
    }

    void UpdatePinchGesture()
    {
        // if we dont have two touches, bail
        if (Input.touchCount < 2)
        {
            pinchGesture = false;
            return;
        }

        // process touches
        if(!pinchGesture)
        {
            // if both touches are in the valid region
            if(!ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(0).position) ||
                !ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(1).position))
                return;

            // store unity vec
            Vector2 testPinchVec = Input.GetTouch(1).position - Input.GetTouch(0).position;

            // bail if too small
            if(testPinchVec.sqrMagnitude <= (25 * 25))
                return;

            // store gesture state
            pinchGesture = true;
            startPinchVector = testPinchVec;
            startPinchVectorMag = startPinchVector.magnitude;
            // The midpoint between the two touches is the reference point for panning.
            lastPinchCenter = Input.GetTouch(0).position + (startPinchVector * 0.5f);
            startRoll = roll;
            startFOV = cam.fieldOfView;
        }
        else
        {
            // calc curr gesture info
            Vector2 currPinchVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
            float currPinchVectorMag = currPinchVector.magnitude;
            float deltaAngle = Vector2.Angle(startPinchVector, currPinchVector);
            Vector2 pinchCenter = Input.GetTouch(0).position + (currPinchVector * 0.5f);
            Vector3 cross = Vector3.Cross(startPinchVector, currPinchVector);

            // camera rotation
            roll = startRoll - (Mathf.Sign(cross.z) * deltaAngle);

            // Keeps roll in the range -180 to 180, which the drag and joystick code rely on when
            // they rotate their input by roll.
            if(roll > 180.0f)
                roll -= 360.0f;
            else if(roll < -180.0f)
                roll += 360.0f;

            xForm.rotation = Quaternion.Euler(pitch, yaw, roll);

            // camera fov
            cam.fieldOfView = Mathf.Clamp(
                startFOV * startPinchVectorMag / currPinchVectorMag,
                minFOV,
                maxFOV);

            // camera pan
            float currFov = cam.fieldOfView;

            Rect previewScreenRect = ScreenshotScreen.instance.GetPreviewRect();
            Vector2 lerpPan = pinchCenter - lastPinchCenter;

            // The center's movement is turned into degrees relative to the current field of view
            // over the preview size. For example, at 60° a 100-pixel move on a 1000-pixel-high
            // preview tilts the view by 6°.
            camPanEuler += new Vector3(
                currFov * lerpPan.y / previewScreenRect.height,
                -currFov * lerpPan.x / previewScreenRect.width,
                0);

            // Panning is limited to 40% of the field of view on each side, so ±24° at 60°.
            camPanEuler.x = Mathf.Clamp(
                camPanEuler.x,
                -0.4f * currFov,
                 0.4f * currFov);
            camPanEuler.y = Mathf.Clamp(
                camPanEuler.y,
                -0.4f * currFov,
                 0.4f * currFov);

            camXForm.localEulerAngles = camPanEuler;
            lastPinchCenter = pinchCenter;

            // determine if this pinch is over
            TouchPhase touchPhase0 = Input.GetTouch(0).phase;
            TouchPhase touchPhase1 = Input.GetTouch(1).phase;

            // The pinch's last frame is still applied; only then is the gesture ended.
            if((touchPhase0 == TouchPhase.Ended) ||
                (touchPhase0 == TouchPhase.Canceled) ||
                (touchPhase1 == TouchPhase.Ended) ||
                (touchPhase1 == TouchPhase.Canceled))
            {
                pinchGesture = false;
            }
        }
    }

    void UpdateDragGesture()
    {
        // don't bother if no touches
        if (Input.touchCount <= 0)
        {
            dragGesture = false;
            return;
        }

        // process touches
        TouchPhase phase = Input.GetTouch(0).phase;

        // A drag starts only from a touch inside the preview, and its first frame just records the
        // start position.
        if(!dragGesture)
        {
            // bail if not moving
            if(phase == TouchPhase.Ended ||
                phase == TouchPhase.Canceled)
                return;

            // bail if not in the rotation gesture area
            if (!ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(0).position) )
				return;

            // store gesture state
            dragGesture = true;
            lastDragVector = Input.GetTouch(0).position;
        }
        else
        {
            // rotate based on how far the finger has moved since the last update
            Rect previewScreenRect = ScreenshotScreen.instance.GetPreviewRect();
            Vector2 dragVec = Input.GetTouch(0).position;
            Vector2 lerpDrag = dragVec - lastDragVector;

            // The movement is divided by the preview size, so a swipe across the full width counts
            // as 1.
            lerpDrag.x /= previewScreenRect.width;
            lerpDrag.y /= previewScreenRect.height;

            lastDragVector = dragVec;

            // The drag is rotated by the current roll, so a swipe turns the view the way it looks
            // on the rolled picture.
            float rads = roll * Mathf.Deg2Rad;
            float sin = Mathf.Sin(rads);
            float cos = Mathf.Cos(rads);

            Vector2 newLerp = new Vector2(
                lerpDrag.x * cos - lerpDrag.y * sin,
                lerpDrag.x * sin + lerpDrag.y * cos);

            // At rotationSpeed 1, a full-width swipe adds 180° of yaw. Yaw wraps into 0 to 360,
            // and pitch stops at ±90.
            yaw += newLerp.x * rotationSpeed * 180;
            pitch -= newLerp.y * rotationSpeed * 180;

            yaw = Mathf.Repeat(yaw, 360);
            pitch = Mathf.Clamp(pitch, -90, 90);

            xForm.rotation = Quaternion.Euler(pitch, yaw, roll);

            // determine if this touch is over
            if((phase == TouchPhase.Ended) ||
                (phase == TouchPhase.Canceled))
            {
                dragGesture = false;
            }
        }
    }

    void UpdateJoystickInput()
    {
        // get joystick data, deal with deadzone
        Rect previewScreenRect = ScreenshotScreen.instance.GetPreviewRect();
        // After the ×5 scaling, the 0.25 deadzone ignores raw stick input below a magnitude of
        // 0.05.
        Vector2 dragVec =
            new Vector2(Gamepad.GetAxis(Gamepad.Axis.R_JOYSTICK_X), Gamepad.GetAxis(Gamepad.Axis.R_JOYSTICK_Y)) * 5;

        if(dragVec.magnitude < 0.25f)
            return;

        // convert (uniform) data to the same system as mouse/touch input
        dragVec.x /= previewScreenRect.width;
        dragVec.y /= previewScreenRect.height;

        // apply rotation based on how far the joystick has been deflected
        float rads = roll * Mathf.Deg2Rad;
        float sin = Mathf.Sin(rads);
        float cos = Mathf.Cos(rads);

        Vector2 newLerp = new Vector2(
            dragVec.x * cos - dragVec.y * sin,
            dragVec.x * sin + dragVec.y * cos);

        yaw += newLerp.x * rotationSpeed * 180;
        pitch -= newLerp.y * rotationSpeed * 180;

        yaw = Mathf.Repeat(yaw, 360);
        pitch = Mathf.Clamp(pitch, -90, 90);

        xForm.rotation = Quaternion.Euler(pitch, yaw, roll);
    }

    void UpdateMouseInput()
    {
        Rect previewScreenRect = ScreenshotScreen.instance.GetPreviewRect();
        // The delta is the previous position minus the current one. lastMPos is updated before the
        // button check, so pressing a button does not turn the jump since the last press into a
        // rotation.
        Vector2 diff = (lastMPos - (Vector2)Input.mousePosition) * 1;
        lastMPos = Input.mousePosition;

        if( !Input.GetMouseButton( 0 ) && !Input.GetMouseButton( 1 ) )
            return;

        // Mouse moves of less than 0.25 pixels in a frame are ignored.
        if( diff.magnitude < 0.25f )
            return;

        diff.x /= previewScreenRect.width;
        diff.y /= previewScreenRect.height;

        // apply rotation based on how far the mouse has moved
        float rads = roll * Mathf.Deg2Rad;
        float sin = Mathf.Sin( rads );
        float cos = Mathf.Cos( rads );

        Vector2 newLerp = new Vector2(
            diff.x * cos - diff.y * sin,
            diff.x * sin + diff.y * cos );

        yaw += newLerp.x * rotationSpeed * 180;
        pitch -= newLerp.y * rotationSpeed * 180;

        yaw = Mathf.Repeat( yaw, 360 );
        pitch = Mathf.Clamp( pitch, -90, 90 );

        xForm.rotation = Quaternion.Euler( pitch, yaw, roll );
    }

    void Update ()
    {
        // While the screen is sharing, no input is read and the collision offset is not updated.
        if(ScreenshotScreen.shareState)
            return;

    	if(Gamepad.UsingGamepad())
        {
            UpdateJoystickInput();
        }
        else if( Application.isEditor )
        {
            UpdateMouseInput( );
        }
        else
        {
            UpdatePinchGesture();
            
            // A pinch takes priority and cancels any drag, so when the pinch ends a single finger
            // starts a fresh drag instead of continuing from an old position.
            if(pinchGesture)
            {
                dragGesture = false;
                return;
            }

            UpdateDragGesture();
        }

        // update collision
        CollisionTest();
    }

    void CollisionTest()
    {
        // we know where the camera wants to be
        // lets make sure there is nothing in between
        currentOffset.y = cameraYCollisionBuffer;

        // The ray goes backward from the pivot as far as the wanted camera distance and only hits
        // layers in collisionMask.
        if(Physics.Raycast(
            xForm.position,
            -xForm.forward,
            out hit,
            cameraZOffset,
            collisionMask))
        {
            // The camera stops a buffer's distance in front of the hit. For example, with an
            // offset of 8, a hit at 5 and a buffer of 1, z becomes -4. A hit closer than the
            // buffer gives a positive z, which puts the camera in front of the pivot.
            currentOffset.z = -(hit.distance - cameraZCollisionBuffer);
        }
        else
        {
            currentOffset.z = -cameraZOffset;
        }

        camXForm.localPosition = currentOffset;
    }

    /// <summary>
    /// Clears any gesture in progress and returns the pivot, pan and field of view to their
    /// defaults. The camera's position is left for the next CollisionTest to set.
    /// </summary>
    void ResetCamera()
    {
        pinchGesture = dragGesture = false;

        pitch = yaw = roll = 0;

        camPanEuler = Vector3.zero;

        xForm.rotation = Quaternion.identity;
        camXForm.localRotation = Quaternion.identity;

        cam.fieldOfView = defaultFov;
    }
}
