/*
 * Animates a UI layout group's padding and spacing between two serialized targets at a fixed rate
 * per second. A private wrapper gives grid, horizontal and vertical groups one padding and spacing
 * interface, so the tween code never branches on the group type. Awake snaps the group to the
 * current end. Play, Toggle, Reverse and Trigger only flip the open flag and wake the tween.
 * Update then steps toward the chosen end each frame, rebuilding the layout until both values
 * arrive, and then idles.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILayoutGroupTween : MonoBehaviour
{
    #region Nested
    /// <summary>
    /// Serialized end state; a grid uses both spacing axes, while a horizontal or vertical group
    /// uses only the axis matching its direction.
    /// </summary>
    [System.Serializable]
    public struct LayoutGroupTarget
    {
        public RectOffset padding;
        public Vector2 spacing;
    }

    private class SpacedLayoutGroup
    {
        private LayoutGroup layout;
        private HorizontalOrVerticalLayoutGroup xyLayout;
        private bool isHorizontal;
        private GridLayoutGroup gridLayout;
        private bool isGrid;

        public SpacedLayoutGroup(LayoutGroup group)
        {
            this.layout = group;

            // Any non-grid group is cast to HorizontalOrVerticalLayoutGroup, and isHorizontal is
            // false for a vertical group.
            isGrid = layout is GridLayoutGroup;

            if (isGrid)
                gridLayout = layout as GridLayoutGroup;
            else
            {
                xyLayout = layout as HorizontalOrVerticalLayoutGroup;
                isHorizontal = layout is HorizontalLayoutGroup;
            }
        }

        public RectOffset padding
        {
            get { return layout.padding; }
            set { layout.padding = value; }
        }

        public Vector2 spacing
        {
            get
            {
                // Single-axis spacing is placed on its own axis, so horizontal spacing 8 reads as
                // (8, 0) and vertical spacing 8 reads as (0, 8).
                return isGrid ? gridLayout.spacing
                    : isHorizontal ? new Vector2(xyLayout.spacing, 0f)
                    : new Vector2(0f, xyLayout.spacing);
            }
            set
            {
                if (isGrid)
                    gridLayout.spacing = value;
                else
                    xyLayout.spacing = value[isHorizontal ? 0 : 1];
            }
        }
    }
    #endregion

    private RectTransform rectTransform;
    private SpacedLayoutGroup layout;

    public LayoutGroupTarget from, to;
    public float speed;

    [SerializeField]
    public bool open;
    public bool fromIsInitial;
    private bool rested;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
        layout = new SpacedLayoutGroup(GetComponent<LayoutGroup>());

        // Captures the group's values from the scene as the from state, overriding any serialized
        // from.
        if (fromIsInitial)
        {
            from = new LayoutGroupTarget
            {
                padding = layout.padding,
                spacing = layout.spacing
            };
        }

        // Starts already at the end that Update would move toward, so nothing animates until the
        // open flag changes.
        layout.padding = open ? from.padding : to.padding;

        layout.spacing = open ? from.spacing : to.spacing;

        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    public void Play()
    {
        open = true;
        rested = false;
    }

    public void Toggle()
    {
        open = !open;
        rested = false;
    }

    public void Reverse()
    {
        open = false;
        rested = false;
    }

    public void Trigger(bool forward)
    {
        if (forward) Play();
        else Reverse();
    }

    private void Update()
    {
        // rested is cleared by Play, Toggle and Reverse and set again after a frame that changes
        // nothing, so a finished tween does no work until one of those is called.
        if (rested)
            return;
        rested = true;

        // While open the group moves toward from, and while closed toward to, matching the choice
        // made in Awake.
        var target = open ? from : to;

        // Compares the summed left+right and top+bottom values, so padding moves while either
        // total differs from the target's.
        if (layout.padding.horizontal != target.padding.horizontal
            || layout.padding.vertical != target.padding.vertical)
        {
            // convert RectOffset to a single vector,
            // which enables us to use the MoveTowards utility method
            var padding = new Vector4(
                layout.padding.left,
                layout.padding.right,
                layout.padding.top,
                layout.padding.bottom);

            var targetPadding = new Vector4(
                target.padding.left,
                target.padding.right,
                target.padding.top,
                target.padding.bottom);

            // MoveTowards caps the Euclidean step over all four sides at speed * deltaTime. For
            // example, left moving from 0 toward 10 with a step of 0.4 leaves a gap of 9.6, which
            // truncates to 9, so the side becomes 10 - 9 = 1.
            padding = Vector4.MoveTowards(padding, targetPadding, speed * Time.deltaTime);

            // set the RectOffset from the processed vector, each side rounded toward its target so
            // a step below one pixel still moves it
            layout.padding = new RectOffset(
                target.padding.left - (int)(targetPadding.x - padding.x),
                target.padding.right - (int)(targetPadding.y - padding.y),
                target.padding.top - (int)(targetPadding.z - padding.z),
                target.padding.bottom - (int)(targetPadding.w - padding.w));

            rested = false;
        }

        // Vector2 equality is approximate, so once MoveTowards lands on the target this branch
        // stops running.
        if (layout.spacing != target.spacing)
        {
            layout.spacing = Vector2
                .MoveTowards(layout.spacing, target.spacing, speed * Time.deltaTime);
            rested = false;
        }

        // Rebuilds only on frames that changed something, so children reflow at once instead of
        // waiting for the next layout pass.
        if (!rested)
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }
}
