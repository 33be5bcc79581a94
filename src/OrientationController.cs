using UnityEngine;

/// <summary>
/// Places the camera at the portrait or landscape anchor transform and applies that orientation's
/// field of view, near clip and orthographic size. It only reacts when the screen's width-to-height
/// relation flips.
/// </summary>
public class OrientationController : MonoBehaviour {
    // componentes de camara
	private Camera myCamera;

	public bool forceUpdate = false;
	public bool isOrthographic = false;
	public float portraitFOV;
	public float landscapeFOV;
	public bool useClipValues = false;
	public float portraitNearClip = 0.3f;
	public float portraitOrthoSize = 25f;
	public float landscapeNearClip = 0.3f;
	public float landscapeOrthoSize = 25f;

    // nuestras referencias de transform
    public Transform portraitXForm;
    public Transform landscapeXForm;

    /// <summary>
    /// Nuestros parametros deseados
    /// </summary>
    private Transform xForm;

    // Use this for initialization
    void Awake() {
        xForm = transform;
        myCamera = GetComponent<Camera>();
        screenResolution = new Vector2(Screen.width, Screen.height);
        // Forced so orientation is computed once at start. lastOrientation starts as AutoRotation,
        // which is never assigned here, so the first pass always applies a layout.
        CheckOrientation(true);
    }

    /// <summary>
    /// ULTIMA RESOLUCION
    /// </summary>
    private Vector2 screenResolution;
    /// <summary>
    /// Only LandscapeLeft or Portrait is ever assigned; a square screen counts as Portrait, since
    /// only a strictly wider screen is landscape.
    /// </summary>
    public ScreenOrientation orientation; // the current orientation
    private ScreenOrientation lastOrientation = ScreenOrientation.AutoRotation;

    /// <summary>
    /// Revisa la orientacion y aplica los valores de camara correspondientes.
    /// </summary>
    /// <param name="forceCheck"></param>
    void CheckOrientation(bool forceCheck) {
        // si no estamos forzando el cambio buscamos cambios en la resolucion
        if (forceCheck || screenResolution.x != Screen.width || screenResolution.y != Screen.height) {
            // actualizamos nuestra variable de resolucion actual con la nueva
            screenResolution = new Vector2(Screen.width, Screen.height);
            // buscamos en que orientacion se se encuentra el dispositivo
            if (screenResolution.x > screenResolution.y)
                orientation = ScreenOrientation.LandscapeLeft;
            else
                orientation = ScreenOrientation.Portrait;
        }

        // si la orientacion del juego cambio
        if (orientation != lastOrientation) {
            switch (orientation) {
                case ScreenOrientation.LandscapeLeft:
                    // releemos coordenadas de modo landscape
                    xForm.position = landscapeXForm.position;
                    xForm.rotation = landscapeXForm.rotation;
                    // releemos fieldofview modo landscape
                    myCamera.fieldOfView = landscapeFOV;
                    // fieldOfView is written even in orthographic mode; near clip changes only
                    // when useClipValues is set.
                    if (useClipValues)
                        myCamera.nearClipPlane = landscapeNearClip;
                    if (isOrthographic) {
                        myCamera.orthographicSize = landscapeOrthoSize;
                    }
                    break;
                case ScreenOrientation.Portrait:
                    xForm.position = portraitXForm.position;
                    xForm.rotation = portraitXForm.rotation;
                    myCamera.fieldOfView = portraitFOV;
                    if (useClipValues)
                        myCamera.nearClipPlane = portraitNearClip;
                    if (isOrthographic) {
                        myCamera.orthographicSize = portraitOrthoSize;
                    }
                    break;
            }
            // Recorded after applying, so the transform and lens are rewritten only on a change
            // and can be moved by other code in between.
            lastOrientation = orientation;
        }
    }

    /// <summary>
    /// Actualiza nuestra arquitectura de layouts
    /// </summary>
    void LateUpdate() {
        // forceUpdate recomputes orientation every frame, but values are still reapplied only when
        // it differs from the last applied one.
        CheckOrientation(forceUpdate);
    }
}
