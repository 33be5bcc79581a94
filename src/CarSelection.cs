/*
 * Shows the car picked on a selection screen. SetCar replaces the displayed vehicle with a new
 * instance of the chosen prefab, spawned at spawnPoint and parented under this object. The weapon
 * and armor effect objects are shared across cars rather than owned by one, so each swap first
 * unparents and hides them, then reattaches the matching one to reference points inside the new
 * car. Awake also sets the frame rate, time scale and shadow distance, and publishes the static
 * instance, which OnDestroy clears.
 */
using UnityEngine;

public class CarSelection : MonoBehaviour
{
    public static CarSelection    instance;

    public Transform              spawnPoint;

    public GameObject             powerupRoot;
    public GameObject             launcher;
    public GameObject             lmg_left;
    public GameObject             lmg_right;
    public GameObject             armorEffects;

    public Material               secretCarMat;
    
    public float                  pushInForce;

    private int                   vehicleLayerIndex;

    private GameObject            currentCar;

    /// <summary>
    /// Starts at -1 so the first SetCar call, even with index 0, is not skipped as a repeat.
    /// </summary>
    private int                   carIndex = -1;
    
    void Awake()
    {
        Time.timeScale = 1.0f;

        Application.targetFrameRate = 60;

        QualitySettings.shadowDistance = 15.0f;

        instance = this;

        vehicleLayerIndex = LayerMask.NameToLayer( "Vehicle" );
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void SetFXActive(bool on)
    {
        if(powerupRoot != null)
            powerupRoot.SetActive(on);
    }

    public void SetCar( int index )
    {
        // Asking again for the car already shown does nothing, so the instance and its effects are
        // not rebuilt.
        if (carIndex == index || CustomizationManager.exiting)
            return;

        carIndex = index;

        // detach FX from the current car
        Transform staleParent = null;

        // The effects are unparented before the old car is destroyed, because Destroy on the car
        // would also take its children with it.
        armorEffects.transform.parent = staleParent;
        lmg_right.transform.parent = staleParent;
        lmg_left.transform.parent = staleParent;
        launcher.transform.parent = staleParent;

        launcher.SetActive( false );
        lmg_left.SetActive( false );
        lmg_right.SetActive( false );
        armorEffects.SetActive(false);

        if ( currentCar != null )
            Destroy( currentCar );

        currentCar = null;

        // An out-of-range index, such as -1, leaves the screen with no car and every effect
        // hidden.
        if( carIndex < 0 || carIndex >= VehicleInfoSet.instance.data.Length )
            return;

        // load prefab and instantiate new car instance
        VehicleInfo v = VehicleInfoSet.instance.data[carIndex];

        GameObject prefab = v.LoadPrefab();

        currentCar = Instantiate( prefab, spawnPoint.position, transform.rotation );

        Rigidbody rBody = currentCar.GetComponentInChildren<Rigidbody>();
        // Only vertical movement is left free, so the downward force below settles the car onto
        // the spot without letting it drift or tip.
        rBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        rBody.AddForce( Vector3.down * pushInForce );

        currentCar.transform.parent = transform;

        // move meshes to the Vehicle layer
        MeshRenderer[] meshes = currentCar.GetComponentsInChildren<MeshRenderer>( );
        
        // A car that has a secret unlock but is not yet available for this index is drawn entirely
        // in secretCarMat.
        bool secret = v.available_secret && !GameData.GetVehicleAvailable( index ); 
        
        for( int i = 0; i < meshes.Length; ++i )
        {
            meshes[ i ].gameObject.layer = vehicleLayerIndex;

            if(secret)
                meshes[ i ].material = secretCarMat;
        }

        // connect weapon FX to actual weapon ref points on cars
        switch ( v.specialAbility )
        {
            case Vehicle.Ability.Missiles:
                // The effect is snapped onto the reference point with zero local offset and
                // rotation, so it follows the car's own weapon mount.
                launcher.transform.parent = currentCar.transform.Find( "Body/Weapons/Launcher_Ref" );
                launcher.transform.localPosition = Vector3.zero;
                launcher.transform.localEulerAngles = Vector3.zero;
                launcher.SetActive( true );
                break;
            case Vehicle.Ability.LMG:
                lmg_left.transform.parent = currentCar.transform.Find( "Body/Weapons/LMG_Ref/MachineGun_ref_L" );
                lmg_left.transform.localPosition = Vector3.zero;
                lmg_left.transform.localEulerAngles = Vector3.zero;
                lmg_left.transform.localScale = Vector3.one;
                lmg_left.SetActive( true );

                lmg_right.transform.parent = currentCar.transform.Find( "Body/Weapons/LMG_Ref/MachineGun_ref_R" );
                lmg_right.transform.localPosition = Vector3.zero;
                lmg_right.transform.localEulerAngles = Vector3.zero;
                lmg_right.transform.localScale = Vector3.one;
                lmg_right.SetActive( true );
                break;

            case Vehicle.Ability.Shield:
                currentCar.transform.Find( "Body/FX/ShieldFX/ShieldMesh" ).gameObject.SetActive( true );
                currentCar.transform.Find("Body/FX/ShieldFX/Particle System").GetComponent<ParticleSystem>().Play();
                break;

            case Vehicle.Ability.Armor:
                // The armor effect is sized from the car's body mesh transform. Unlike the weapon
                // effects, it is left unparented and only has its local rotation reset.
                armorEffects.GetComponent<ArmorEffectsController>().SetScale( currentCar.transform.Find( "Body/Mesh/Body" ) );
                armorEffects.transform.localEulerAngles = Vector3.zero;
                armorEffects.SetActive(true);
                break;
        }
    }    
}
