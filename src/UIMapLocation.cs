/*
 * Drives one location pin on a theme map: its plate images, pin icon, completion label, selection
 * and unlock tweens, and optional road and progression lines. Initialize must run first. It looks
 * up child components by name, finds the location's data by the themeMapLocation id, starts
 * loading the plate and pin images, and sets the tween colors. Plate bytes are cached in a static
 * dictionary shared by all instances, and the static imagesLoading counter tracks plate loads
 * still in flight. After that, the Set and Enable methods switch locked, selected, label and road
 * state on the stored components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMapLocation : MonoBehaviour
{

    /// <summary>
    /// Half-grey tint applied to the pin while the location is locked.
    /// </summary>
    private UnityEngine.Color dimColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);

    private Text locationCompletionTxt;
    private TweenColor locationUnlockedTween;
    private TweenColor locationSelectedTween;
    private LineRenderer roadLine;
    public Gradient roadColorLocked;
    public Gradient roadColorUnlocked;
    private TweenScale locationIconSelectedTween;
    [NonSerialized]
    public FilledPath2D progressionLine;
    private Button button;
    private Image plateImage;
    private Image plateImage2;
    private Image pinImage;

    public string themeMapLocation = string.Empty;
    /// <summary>
    /// Raised for each plate load started and lowered when it finishes, either through OnLoaded or
    /// on a missing asset, so zero means no plate is still loading.
    /// </summary>
    public static int imagesLoading = 0;

    private static Dictionary<string, byte[]> data = new Dictionary<string, byte[]>();

    private void OnLoaded(byte[] bytes)
    {
        // Decrements before the destroyed check so the counter stays balanced even when this
        // location no longer exists.
        imagesLoading--;
        if (this == null) return;
        // The 2x2 size is a placeholder; LoadImage replaces it with the image's own size.
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        Rect rec = new Rect(0, 0, tex.width, tex.height);
        Vector2 pivot = Vector2.zero;
        UnityEngine.Sprite spr = Sprite.Create(tex, rec, pivot);
        plateImage.sprite = spr;
        plateImage.enabled = true;
        // Both plate images share one sprite and stay hidden until it arrives.
        plateImage2.sprite = spr;
        plateImage2.enabled = true;
    }

    private static IEnumerator LoadTextureAsync(string plateName, Action<byte[]> onLoaded)
    {
        imagesLoading++;
        // A cached name completes synchronously, and onLoaded performs the matching decrement.
        if(data.TryGetValue(plateName, out byte[] bytes))
        {
            onLoaded(bytes);
            yield break;
        }
        // The plate is read as raw bytes from a TextAsset and decoded in OnLoaded.
        ResourceRequest request = Resources.LoadAsync<TextAsset>(string.Format("{0}/Map/Plates/{1}.png", Global.ResourceRoot, plateName));
        yield return request;
        if (request.asset == null)
        {
            // onLoaded is not called on this path, so the counter is lowered directly.
            imagesLoading--;
            yield break;
        }
        bytes = ((TextAsset)request.asset).bytes;
        // Two loads of the same uncached name can both get here; the second stores the same bytes.
        data[plateName] = bytes;
        onLoaded(bytes);
    }

    public void Initialize(Action onClick)
    {
        pinImage = transform.Get<Image>("Icon");
        locationCompletionTxt = pinImage.Get<Text>("Completion");
        locationIconSelectedTween = pinImage.Get<TweenScale>();
        locationUnlockedTween = transform.Get<TweenColor>("Color");
        locationSelectedTween = transform.Get<TweenColor>();
        var p2d_tr = transform.Find("Progression");
        // The Progression and Road children are optional, while the other lookups expect their
        // objects to exist.
        if (p2d_tr)
            progressionLine = p2d_tr.Get<FilledPath2D>();
        
        button = pinImage.Get<Button>();
        button.Set(() => { onClick(); });
        var trans_roads = transform.Find("Road");
        if (trans_roads != null)
            roadLine = trans_roads.Get<LineRenderer>();

        TweenColor selectedTween;
        TweenColor unlockedTween;
        selectedTween = locationSelectedTween;
        unlockedTween = locationUnlockedTween;
        plateImage = GetComponent<Image>();
        plateImage2 = transform.Get<Image>("Color");
        plateImage.enabled = false;
        plateImage2.enabled = false;
        pinImage.enabled = false;

        ThemeMapDatabase.MapLocation mapLoc = Array.Find(ThemeMapDatabase.instance.content, iter => iter.id == themeMapLocation);

        // Runs on Global.instance, so the coroutine belongs to that object instead of this one;
        // OnLoaded and the pin callback both check whether this location was destroyed.
        Global.instance.StartCoroutine(LoadTextureAsync(mapLoc.mapPlateStr, OnLoaded));
        mapLoc.LoadPin(sprite => 
        {
            if (this == null)
            {
                return;
            }
            pinImage.sprite = sprite;
            pinImage.enabled = true;
        });

        Color col = mapLoc.mapPlateColor;
        // Plate colors are blended from the grey average of the plate color. For example, red
        // (1,0,0) gives grey 0.333, col0 (0.4,0.3,0.3) and col1 (0.467,0.267,0.267).
        float greyVal = (col.r + col.g + col.b) / 3f;
        Color greyCol = new Color(greyVal, greyVal, greyVal);
        Color col0 = Color.Lerp(greyCol, col, 0.1f);
        Color col1 = Color.Lerp(greyCol, col, 0.2f);
        plateImage.color = col0;
        // The second plate starts black, and the unlocked tween brightens it to the full plate
        // color.
        plateImage2.color = Color.black;
        selectedTween.from = col0;
        selectedTween.to = col1;
        unlockedTween.from = Color.black;
        unlockedTween.to = col;
    }

    public void SetProgression(float value)
    {
        if (progressionLine)
            progressionLine.SetFill(value);
    }

    public void SetLocked(bool locked, bool animate)
    {
        // Locking resets the unlock tween, animate plays it, and otherwise it jumps straight to
        // its end.
        if (locked)
            locationUnlockedTween.Reset(true);
        else if (animate)
            locationUnlockedTween.Play();
        else
            locationUnlockedTween.SetProgress(1f);
        pinImage.color = locked ? dimColor : Color.white;
        if(roadLine != null)
            roadLine.colorGradient = locked ? roadColorLocked : roadColorUnlocked;
    }

    public void SetLabel(string value)
    {
        locationCompletionTxt.SetActiveContent(value);
    }

    public void SetSelected(bool on)
    {
        if (on)
        {
            locationSelectedTween.Play();
            locationIconSelectedTween.Play();
        }
        else
        {
            locationSelectedTween.Stop();
            locationIconSelectedTween.Stop();
        }
    }

    public void EnableInteraction(bool on)
    {
        button.interactable = on;
    }

    public void EnableRoads(bool on)
    {
        // Both lines are optional children, so each one is null-checked.
        if (progressionLine != null)
        {
            progressionLine.gameObject.SetActive(on);
        }

        if (roadLine != null)
        {
            roadLine.gameObject.SetActive(on);
        }
    }
}
