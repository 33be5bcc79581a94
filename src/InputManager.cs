/*
 * Turns touch, d-pad and left-stick input into a static steering value each physics step, clamped
 * to -1..1 by the turn methods and eased back toward zero when nothing steers. After a crash it
 * reads the keyboard axis, the accelerometer and the right stick into tiltInput instead. Awake and
 * each scene load reset the steering value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour
{

    public bool testSteering;
    public bool inFlip;

    const float carSteeringSensitivity = 10f;
    const float bikeSteeringSensitivity = 2f;

    float currentSteeringSensitivity;
    public static InputManager instance = null;
    public static float steeringInputValue = 0;
    public static bool steering = false;
    public float straightenRate = 1;
    public static float tiltInput;

    Touch touch;

    int screenMid;




    void Awake()
    {
        // The statics outlive any one instance, so each new manager clears the steering state left
        // by an earlier one.
        instance = this;
        steeringInputValue = 0;
        steering = false;
        inFlip = false;
        // Touches left of this x steer left; it is recomputed on orientation change because the
        // screen width changes.
        screenMid = Screen.width / 2;
    }

    void Start()
    {
        currentSteeringSensitivity = bikeSteeringSensitivity;
        // This overrides any inspector value: at 0.25 per second, a full lock of 1 takes four
        // seconds to straighten.
        straightenRate = 0.25f;


    }





    void UpdateScreenMid()
    {
        screenMid = Screen.width / 2;
    }

    void OnEnable()
    {
        GameManager.onOrientationChanged += UpdateScreenMid;
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        GameManager.onOrientationChanged -= UpdateScreenMid;
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void UpdateSteeringInput()
    {
        steering = false;

        if (!steering && Input.touchCount > 0)
        {
            // Only the first touch counts, and its side of the screen picks the direction, not its
            // distance from the centre.
            touch = Input.GetTouch(0);

            if (touch.position.x < screenMid)
            {
                TurnLeft();
            }
            else
            {
                TurnRight();
            }

            steering = true;
        }

        if (!steering)
        {
            // A pressed d-pad overwrites the accumulated value; values within 0.2 leave it as is
            // without setting steering, so they fall through to the stick and Straighten.
            float dpadInput = Gamepad.GetAxis(Gamepad.Axis.D_PAD_X);

            if (Mathf.Abs(dpadInput) > 0.2f)
            {
                steeringInputValue = dpadInput;
                if (steeringInputValue < 0)
                {
                    TurnLeft();
                }
                else
                {
                    TurnRight();
                }
            }
        }

        if (!steering)
        {
            float joystickInput = Gamepad.GetAxis(Gamepad.Axis.L_JOYSTICK_X);

            if (Mathf.Abs(joystickInput) > 0.2f)
            {
                steering = true;
                // Multiplying by the absolute value keeps the sign but softens small deflections:
                // 0.5 gives 0.25, -0.5 gives -0.25, and full deflection stays at 1.
                steeringInputValue = joystickInput * Mathf.Abs(joystickInput);
            }
        }

        if (!steering && steeringInputValue != 0)
        {
            Straighten();
        }
    }

    void TurnLeft()
    {
        steering = true;
        // The value ramps at sensitivity per second; with the bike value 2 and a 0.02 s step, each
        // call moves it by 0.04, reaching -1 from 0 in 25 steps.
        steeringInputValue -= (currentSteeringSensitivity * Time.deltaTime);

        if (steeringInputValue < -1f)
        {
            steeringInputValue = -1f;
        }
    }

    void TurnRight()
    {
        steering = true;
        steeringInputValue += (currentSteeringSensitivity * Time.deltaTime);

        if (steeringInputValue > 1f)
        {
            steeringInputValue = 1f;
        }
    }

    void Straighten()
    {
        if (steeringInputValue == 0)
        {
            return;
        }

        if (steeringInputValue < 0)
        {
            // The value moves toward zero and is clamped so it never crosses past the centre.
            steeringInputValue += (straightenRate * Time.deltaTime);

            if (steeringInputValue > 0)
            {
                steeringInputValue = 0;
            }
        }
        else if (steeringInputValue > 0)
        {
            steeringInputValue -= (straightenRate * Time.deltaTime);

            if (steeringInputValue < 0)
            {
                steeringInputValue = 0;
            }
        }
    }


    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        steeringInputValue = 0;
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        // Screenshot mode zeroes both inputs so nothing moves.
        if (GameManager.instance != null && GameManager.instance.screenshotMode)
        {
            tiltInput = 0;
            steeringInputValue = 0;
            return;
        }

        if (!GameManager.gameStarted)
        {
            if (!testSteering)
            {
                return;
            }
        }


        // Test steering runs before the game starts and needs no player vehicle.
        if (testSteering)
        {
            UpdateSteeringInput();
            return;
        }






        if (GameManager.instance == null)
        {
            return;
        }

        if (!GameManager.instance.playerVehicle.crashed)
        {
            // A ghost vehicle gets no steering update, so steeringInputValue keeps its last value.
            if (!GameManager.instance.playerVehicle.bGhost)
            {
                UpdateSteeringInput();
            }
        }
        else
        {
            // After a crash, steering is zeroed and the player tilts instead; the three sources
            // are summed without clamping, so tiltInput can exceed 1 in magnitude.
            steeringInputValue = 0;
            tiltInput = Input.GetAxis("Horizontal");

            float accel;
            accel = Input.acceleration.normalized.x;

            // Device tilt is snapped to full left, full right or none: a normalized x of 0.3 gives
            // 1, and 0.2 gives 0.
            if (Mathf.Abs(accel) > 0.25f)
            {
                accel = accel > 0 ? 1 : -1;
            }
            else
            {
                accel = 0;
            }

            tiltInput += accel;

            if (Gamepad.UsingGamepad())
            {
                tiltInput += Gamepad.GetAxis(Gamepad.Axis.R_JOYSTICK_X);
            }
        }
    }


}
