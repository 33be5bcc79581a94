/*
 * Stretches and rotates a UI element into a straight segment between two ends. Each end comes from
 * a target RectTransform's anchored position or, when that target is null, from a fixed point. It
 * runs in edit mode too, so the segment follows its ends in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILine : MonoBehaviour
{
    public RectTransform[] targets;
    public Vector2[] points;
    private RectTransform rect;

    /// <summary>
    /// These properties index directly and expect two entries, which Update guarantees after its
    /// first run.
    /// </summary>
    public RectTransform startTarget { get { return targets[0]; } set { targets[0] = value; } }
    public RectTransform endTarget { get { return targets[1]; } set { targets[1] = value; } }
    public Vector2 startPoint { get { return points[0]; } set { points[0] = value; } }
    public Vector2 endPoint { get { return points[1]; } set { points[1] = value; } }

    private void Awake()
    {
        rect = transform as RectTransform;
    }

    private void Update()
    {
        // Grows missing or short arrays to two entries, keeping any existing ones.
        if (targets == null)
        {
            targets = new RectTransform[2];
        }
        else if (targets.Length < 2)
        {
            var backup = new RectTransform[2];
            System.Array.Copy(targets, backup, targets.Length);
            targets = backup;
        }

        if (points == null)
        {
            points = new Vector2[2];
        }
        else if (points.Length < 2)
        {
            var backup = new Vector2[2];
            System.Array.Copy(points, backup, points.Length);
            points = backup;
        }

        Vector2 start = targets[0] == null ? points[0] : targets[0].anchoredPosition;
        Vector2 end = targets[1] == null ? points[1] : targets[1].anchoredPosition;
        Vector2 diff = end - start;
        // Points the local up axis along the segment so the height set below matches its length.
        // For example, start (0,0) and end (0,10) give up (0,1), centre (0,5) and height 10, with
        // the width kept.
        transform.up = diff.normalized;
        rect.anchoredPosition = (start + end) / 2f;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, diff.magnitude);
    }
}
