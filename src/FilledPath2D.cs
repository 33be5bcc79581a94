/*
 * Draws a LineRenderer along the child transforms' local positions, in child order, cut off at a
 * fraction of the path's total length. It also reports where the cut falls, in world space. In
 * edit mode it redraws every frame; in play mode it redraws only on Awake and SetFill.
 */
using UnityEngine;

//NOTES put on line 2d render object

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class FilledPath2D : MonoBehaviour
{
    private LineRenderer line;
    private Vector3[] positions = new Vector3[0];
    [System.NonSerialized] public Vector3 endPosition;
    private float totalLength;

    [Range(0, 1)][SerializeField]
    float fill;

    bool setup;

    void Awake()
    {
        if (!setup)
        {
            Setup();
        }

        DrawLine();
    }

    void Setup()
    {
        line = GetComponent<LineRenderer>();
        setup = true;
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            DrawLine();
        }
    }

    public void SetFill(float amt)
    {
        fill = Mathf.Clamp01(amt);
        DrawLine();
    }

    void DrawLine()
    {
        if (!setup)
        {
            Setup();
        }

        RefreshPositions();
        // Trace: children at (0,0,0), (2,0,0) and (2,2,0) give a total of 4, so fill 0.75 gives 3.
        // The first segment has Lerp t 1.5, which is clamped to 1, giving (2,0,0) and leaving 1.
        // The second segment has t 0.5, giving (2,1,0) and leaving -1, so the line stops there.
        var linePositions = new System.Collections.Generic.List<Vector3>() { positions[0] };
        float fillAmt = totalLength * fill;

        for (int i = 0; i < positions.Length - 1; i++)
        {
            float dist = Vector3.Distance(positions[i], positions[i + 1]);
            Vector3 pos = Vector3.Lerp(positions[i], positions[i + 1], fillAmt / dist);
            linePositions.Add(pos);
            fillAmt -= dist;

            if (fillAmt <= 0)
            {
                endPosition = transform.TransformPoint(pos);
                break;
            }
        }

        line.positionCount = linePositions.Count;
        line.SetPositions(linePositions.ToArray());
    }

    void RefreshPositions()
    {
        positions = new Vector3[transform.childCount];
        totalLength = 0;

        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = transform.GetChild(i).localPosition;

            if (i > 0)
            {
                totalLength += Vector3.Distance(positions[i], positions[i - 1]);
            }
        }
    }

    public Vector3 GetLinePositionAt(float fillAmt)
    {
        if (!setup)
        {
            Setup();
        }

        RefreshPositions();
        float length = totalLength * fillAmt;

        for (int i = 0; i < positions.Length - 1; i++)
        {
            float dist = Vector3.Distance(positions[i], positions[i + 1]);
            Vector3 pos = Vector3.Lerp(positions[i], positions[i + 1], length / dist);
            length -= dist;

            if (length <= 0)
            {
                return transform.TransformPoint(pos);
            }
        }

        // Reached when the length is never used up, for example with fewer than two children.
        return Vector3.zero;
    }

    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < positions.Length - 1; i++)
        {
            Gizmos.DrawLine(transform.TransformPoint(positions[i]), transform.TransformPoint(positions[i + 1]));
        }

        Gizmos.DrawSphere(endPosition, 0.1f);
    }
}
