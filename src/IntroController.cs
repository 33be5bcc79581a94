/*
 * Drives a scrolling intro: a ring of generated road sections slides backward under a stationary
 * vehicle, and any section that passes the rear edge jumps to the front. Meanwhile the vehicle's
 * wheel meshes spin and Perlin-noise impulses shake its body. Awake sizes the road from the
 * section prefab, Start builds and links the sections, Update moves them, and OnDisable re-enables
 * their colliders and tears them down.
 */
using UnityEngine;

public class SectionLink
{
    public GameObject mySection;
    public GameObject nextSection;
    public GameObject prevSection;

    /// <summary>
    /// This holds the colliders disabled in CreateSections, so that OnDisable can switch them back
    /// on.
    /// </summary>
    public Collider[] colliders;
}

public class IntroController : MonoBehaviour
{
    GameObject thisRoadSection;

    [HideInInspector]
    string roadSectionProject;

    [HideInInspector]
    public Vehicle vehicle;

    [HideInInspector]
    public float roadTranslateSpeed;

    float roadSectionLength;

    [HideInInspector]
    public float vehicleWheelSpeed = 330;

    [HideInInspector]
    public float vehicleVibrationScale = 100;

    [HideInInspector]
    public int roadLength = 400;

    int numRoadSections;

    SectionLink[] sections;

    float roadHalfLength;


    void Awake()
    {
        thisRoadSection = Resources.Load<GameObject>(Global.ResourceRoot + "/IntroRoadSection");
        // Section length is the EndPoint child's local z, so sections are laid end to end along z.
        roadSectionLength = thisRoadSection.transform.Find("EndPoint").transform.localPosition.z;
        roadHalfLength = roadLength / 2;
        // Example: a roadLength of 400 and a section length of 50 give 8 sections; roadHalfLength
        // is 200, from integer division.
        numRoadSections = roadLength / (int)roadSectionLength;
    }

    void Start()
    {
        transform.Find("BackgroundMountains").GetComponent<WorldSection>().Generate(0);
        CreateSections();

        for (int i = 0; i < vehicle.wheels.Length; i++)
        {
            // Each wheel starts at a random spin angle about its x axis.
            vehicle.wheels[i].wheelMeshxForm.localEulerAngles = new Vector3(Random.Range(0, 360), 0, 0);
        }
    }

    void Update()
    {
        if (vehicle == null)
        {
            return;
        }

        UpdateSections();
        RotateVehicleWheels();

        // Vibrations stop while muted or paused, but the road and wheels keep moving.
        if (!GameManager.muted && !GameManager.instance.paused)
        {
            AddVehiclePhysicsVibrations();
        }
    }

    void OnDisable()
    {
        transform.Find("BackgroundMountains").GetComponent<WorldSection>().TearDown();

        if (sections != null)
        {
            for (int i = 0; i < numRoadSections; i++)
            {
                if (sections[i].colliders != null)
                {
                    foreach (Collider col in sections[i].colliders)
                    {
                        // Colliders disabled at creation are switched back on before teardown, and
                        // the array is cleared so a later pass skips them.
                        col.enabled = true;
                    }
                    sections[i].colliders = null;
                }
                sections[i].mySection.GetComponent<WorldSection>().TearDown();
            }
        }
    }

    void CreateSections()
    {
        sections = new SectionLink[numRoadSections];
        float nextPosition;
        // The first section starts at +roadHalfLength and each later one sits one section length
        // further back; with 8 sections of 50 they sit at z 200, 150, and so on down to -150.
        nextPosition = roadHalfLength;

        for (int i = 0; i < numRoadSections; i++)
        {
            sections[i] = new SectionLink();
            sections[i].mySection = GameObject.Instantiate(thisRoadSection, Vector3.zero, Quaternion.identity);
            sections[i].mySection.name = thisRoadSection.name;
            sections[i].mySection.transform.parent = transform;
            sections[i].mySection.transform.localPosition = new Vector3(0, 0, nextPosition);
            sections[i].mySection.GetComponent<WorldSection>().Generate(UnityEngine.Random.Range(int.MinValue, int.MaxValue));

            // Only colliders that are active at this point are gathered and disabled.
            sections[i].colliders = sections[i].mySection.GetComponentsInChildren<Collider>(false);
            foreach (Collider col in sections[i].colliders)
            {
                col.enabled = false;
            }

            nextPosition -= roadSectionLength;
        }

        // This needs at least two sections, since section 0 reads sections[1].
        for (int secNum = 0; secNum < numRoadSections; secNum++)
        {
            if (secNum == 0)
            {
                sections[0].prevSection = sections[sections.Length - 1].mySection;					//First section links to last
                sections[0].nextSection = sections[1].mySection;
            }
            else if (secNum == sections.Length - 1)
            {
                sections[sections.Length - 1].nextSection = sections[0].mySection;					//Last section links to first
                sections[sections.Length - 1].prevSection = sections[sections.Length - 2].mySection;
            }
            else
            {
                sections[secNum].prevSection = sections[secNum - 1].mySection;
                sections[secNum].nextSection = sections[secNum + 1].mySection;
            }
        }
    }

    void UpdateSections()
    {
        for (int sectionNum = 0; sectionNum < numRoadSections; sectionNum++)
        {
            if (sections[sectionNum].mySection.transform.localPosition.z <= -roadHalfLength)
            {
                // A section at or behind -roadHalfLength moves to its next section's EndPoint; the
                // last section's next is the first, so it lands ahead of the current front
                // section, and later ones follow in turn.
                sections[sectionNum].mySection.transform.position = sections[sectionNum].nextSection.transform.Find("EndPoint").transform.position;
            }

            sections[sectionNum].mySection.transform.Translate(Vector3.back * roadTranslateSpeed * Time.deltaTime);
        }
    }

    void RotateVehicleWheels()
    {
        for (int i = 0; i < vehicle.wheels.Length; i++)
        {
            // Wheels spin about local x at vehicleWheelSpeed degrees per second (330 by default),
            // using smoothDeltaTime to even out frame spikes.
            vehicle.wheels[i].wheelMeshxForm.Rotate(Time.smoothDeltaTime * vehicleWheelSpeed, Time.smoothDeltaTime * 0, Time.smoothDeltaTime * 0);
        }
    }

    void AddVehiclePhysicsVibrations()
    {
        float noiseScale = 1;
        float frequencyScale = 4;
        // Sampling noise at time times 4 makes the bumps vary four times faster; the value, about
        // 0 to 1, scales a downward impulse of up to 100, or up to 12.5 for bikes.
        float noise = noiseScale * Mathf.PerlinNoise(Time.time * frequencyScale, 0);
        if (vehicle.isBike)
        {
            vehicle.rBody.AddForce(Vector3.down * noise * vehicleVibrationScale / 8, ForceMode.Impulse);
        }
        else
        {
            vehicle.rBody.AddForce(Vector3.down * noise * vehicleVibrationScale, ForceMode.Impulse);
        }
    }
}
