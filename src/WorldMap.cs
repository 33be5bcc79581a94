/*
 * Runs the world map overlay over the game menu. Setup builds the map nodes, milestone markers and
 * popups once. Each open then either draws a static view of progress (CreateInitialState) or, when
 * the travelled distance is ahead of the distance already applied to the map, runs
 * ShowSessionProgress. That coroutine animates the road, shows unlock popups and then restores
 * input. Three things are shared: the State flag, which restricts navigation during the animation;
 * the locations and mapLocations arrays, whose indices must line up; and a stack of icon renders
 * drained one per frame in Update. Leaving goes through Back or Play, which either just deactivate
 * the map or reload the scene through LoadTheme when the theme differs from themeOnOpen.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// This panel is used in the game menu screen (it doesn't have its own scene or game screen).
/// It makes the game menu canvas transparent and display the content with a "ground" road line image behind.
/// </summary>
public class WorldMap : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it mirrors whether this GameObject is active.
    /// </summary>
    public static bool open; // static open state available to other classes


    /// <summary>
    /// Free allows browsing and starting play. TransitionLocked is set while session progress is
    /// animated: it limits which location can be opened, hides Play and makes Back skip the scene
    /// reload.
    /// </summary>
    private enum State { Free, TransitionLocked }

    private State state;
    public ThemeMapDatabase database; // database reference for content
    private ThemeMapDatabase.MapLocation[] locations; // array of valid locations (there can be some entries in the database that are invalid for the current game mode)
    /// <summary>
    /// Set by ShowDistanceFromPurchase and never cleared in this class. While true,
    /// ShowSessionProgress leaves the current theme unchanged after unlocking a location.
    /// </summary>
    private bool madeIAPProgress;
    /// <summary>
    /// Static, so the extra two-second logo hold in WaitToFadeLogo happens only the first time a
    /// map is loaded.
    /// </summary>
    public static bool firstLoad = true;
    private int currentLocationIndex = -1; // the index of the selected location. used for opening the vehicle/theme shop and for playing on that location
    /// <summary>
    /// Computed in CreateInitialState. During a locked transition, OpenMapLocation accepts only
    /// index farthestUnlockedLocationIndex + 1.
    /// </summary>
    private int farthestUnlockedLocationIndex = -1; // the existant location that is furthest from the start (which depends on the current game mode!)
    private UIMapLocation[] mapLocations; // array of location icons on the map (which hold information about theme, progression line distance and graphics addresses)
    public float distanceAnimationDuration = 0.5f; // speed of progress animation
    /// <summary>
    /// Setup records ThemeInfo.currentIndex here once. Play and Back compare the current theme
    /// against it to decide whether a scene reload through LoadTheme is needed.
    /// </summary>
    public int themeOnOpen = -1;

    /// <summary>
    /// Guards Setup so its body runs once, although Awake, OpenMap and CreateInitialState all call
    /// it.
    /// </summary>
    private bool setup;
    /// <summary>
    /// Passed to icon renders for tiles flagged secret, through CreateImageFillRequest.
    /// </summary>
    public Material secretItemMaterial;

    private GameObject continueBtnObj;
    private GameObject backBtnObj;
    private ScrollRect scrollview;
    private Transform lineEndCap;

    /// <summary>
    /// Pending icon renders. Update pops one per frame, so the most recently pushed icon renders
    /// first. OpenMapLocation clears the stack, and the shop popup waits for it to empty before
    /// fading in.
    /// </summary>
    private Stack<ImageFillRequest> imageFillRequests = new Stack<ImageFillRequest>();

    private Image logoPanelImg;
    private Image logoImg;
    private Text loadingText;

    private PostcardPopup unlockPostcard;
    private LocationPopup locationPostcardMenu;

    private MilestonePopup milestonePopup;
    /// <summary>
    /// Jagged array indexed by location: entry i holds the markers for milestones between location
    /// i and i + 1. It is sized from GetFinalLevelIndex, and the last location gets no entry.
    /// </summary>
    private MilestoneMarker[][] locationMilestones;
    private Transform milestoneMarkerRoot;
    private Transform[] milestoneMarkerTemplates;

    /// <summary>
    /// Resolved through GameManager on every access rather than cached, so it follows whatever map
    /// GameManager holds.
    /// </summary>
    public static WorldMap instance
    {
        get { return GameManager.instance.worldMap; }
    }

    void Awake()
    {
        Setup();
    }

    /// <summary>
    /// Hides the main menu canvas without deactivating it: alpha 0 makes it invisible and
    /// blocksRaycasts false lets taps reach the map. OnDisable reverses both.
    /// </summary>
    void OnEnable()
    {
        open = true;
        CanvasGroup mainGroup = GameManager.instance.mainCanvas.Get<CanvasGroup>();
        mainGroup.blocksRaycasts = false;
        mainGroup.alpha = 0;
        Analytics.OpenScreen("Map");
    }

    void Update()
    {
        // fill one requested graphic per frame
        if (imageFillRequests.Count > 0)
        {
            imageFillRequests.Pop().Invoke();
        }

        // allow to return dialogs and go to menu with the back button:
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK) && !PopupDialog.anInstanceIsActive)
        {
            if (unlockPostcard.active)
            {
                unlockPostcard.Hide();
            }
            else if (locationPostcardMenu.active)
            {
                locationPostcardMenu.Hide();
            }
            else if (!milestonePopup.active)
            {
                Back();
            }
        }
    }

    void OnDisable()
    {
        open = false;

        // restore the main canvas and close the location menu
        if (GameManager.instance.mainCanvas != null)
        {
            CanvasGroup mainGroup = GameManager.instance.mainCanvas.Get<CanvasGroup>();
            mainGroup.blocksRaycasts = true;
            mainGroup.alpha = 1;
        }
        locationPostcardMenu.Hide();
    }

    /// <summary>
    /// Wired into LocationPopup as its item-selected callback. shopType 0 opens the vehicle shop
    /// and any other value the costume shop; index preselects an item. It is ignored while a game
    /// has started. The work runs after the fade-out and reads currentLocationIndex, so
    /// OpenMapLocation must have selected a location first.
    /// </summary>
    public void OpenThemeShop(int shopType, int index = -1)
    {
        if (GameManager.gameStarted)
            return;

        Fader.instance.FadeOut(0, true, () =>
        {
            ShopManager.returnToMain = false;
            ShopManager.state = shopType == 0 ? ShopManager.State.Vehicle : ShopManager.State.Costume;

            // open shop on the selected theme
            ThemeMapDatabase.MapLocation location = locations[currentLocationIndex];
            ShopManager.selectedTheme = currentLocationIndex;

            if (shopType == 0)
                VehicleShopUI.showThisVehicle = index;
            else
                CostumeShopUI.showThisCostume = index;


            BrakesThemeInfo brakesData = location.theme; // data from database
            // Finds the database theme's position in ThemeInfoSet by comparing with ==, giving the
            // index ThemeInfo.SetTheme expects. FindIndex yields -1 when the theme is not in the
            // set.
            int themeIndex = Array.FindIndex(ThemeInfoSet.instance.data, data => data == brakesData);

            // apply theme (so vehicles/costumes are suited to the shop visuals)
            if (ThemeInfo.currentIndex != themeIndex)
                ThemeInfo.SetTheme(themeIndex);

            // Deactivating the map runs OnDisable, which restores the main canvas before the shop
            // screen is shown.
            gameObject.SetActive(false);
            HUDManager.instance.GoToScreen(HUDManager.Screen.ShopPanel);
            Fader.instance.FadeIn(0.25f);
        });
    }

    /// <summary>
    /// Called by the location popup's Play button. If the selected location changes the theme from
    /// the one the map opened with, the scene is reloaded with quickStart set. Otherwise the game
    /// intro starts in place behind a fade.
    /// </summary>
    void Play()
    {
        ThemeMapDatabase.MapLocation location = locations[currentLocationIndex];

        // set theme
        BrakesThemeInfo brakesData = location.theme;
        int themeIndex = Array.FindIndex(ThemeInfoSet.instance.data, data => data == brakesData);

        if (ThemeInfo.currentIndex != themeIndex)
            ThemeInfo.SetTheme(themeIndex);

        // Checked after SetTheme, so it detects whether picking this location changed the theme
        // since Setup.
        if (ThemeInfo.currentIndex != themeOnOpen)
        {
            LoadTheme(true);
        }
        else
        {
            Fader.instance.FadeOut(0.25f, true, () =>
            {
                gameObject.SetActive(false);
                if (state != State.TransitionLocked)
                    GameManager.instance.ShowVehicle();

                HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
                GameManager.instance.StartGameIntro();
            });
        }
    }

    /// <summary>
    /// Saves the current theme as the preference and sets StartScreen.quickStart to startGame
    /// before loading build scene index 2.
    /// </summary>
    void LoadTheme(bool startGame)
    {
        ThemeInfo.SetThemePreference(ThemeInfo.currentIndex);
        StartScreen.quickStart = startGame;
        GameManager.instance.GoToScene(2);
    }

    /// <summary>
    /// Shared by the Back and Continue buttons and the gamepad back button.
    /// </summary>
    void Back()
    {
        // if we are showing a distance update, or the theme was not changed.
        if (state == State.TransitionLocked || ThemeInfo.currentIndex == themeOnOpen)
        {
            Fader.instance.FadeIn(0.25f);
            // A locked state means the map followed a session, so analytics report a return to
            // Results rather than MainMenu.
            Analytics.OpenScreen(state == State.TransitionLocked ? HUDManager.Screen.Results.ToString() : HUDManager.Screen.MainMenu.ToString());
            gameObject.SetActive(false);
            GameManager.instance.ShowVehicle();
        }
        else
        {
            LoadTheme(false);
        }
    }

    // called in awake and also when the map is opened before it was set up.
    void Setup()
    {
        if (setup)
            return;

        setup = true;

        // loading logo splash screen
        logoPanelImg = transform.Get<Image>("Canvas/LoadingScreen");
        logoImg = logoPanelImg.Get<Image>("Logo");
        logoImg.sprite = GetLogoSprite();
        loadingText = logoPanelImg.Get<Text>("InfoText");

        // need to check theme compare
        themeOnOpen = ThemeInfo.currentIndex;

        locations = ThemeMapDatabase.instance.GetAllValidLocations(); // store valid themes (for easy of checking scroll index in the map)
        scrollview = transform.Get<ScrollRect>("Canvas/Area");

        // The popup receives Play, OpenThemeShop and CreateImageFillRequest as callbacks, so its
        // buttons route back into this class.
        locationPostcardMenu = new LocationPopup(transform.Find("Canvas/Menu"), Play, OpenThemeShop, CreateImageFillRequest);

        unlockPostcard = new PostcardPopup(transform.Find("Canvas/UnlockPopup"));
        unlockPostcard.transform.Get<Button>("Panel/Close").Set(unlockPostcard.Hide);

        // find and connect the buttons in the track locations
        mapLocations = scrollview.content.GetComponentsInChildren<UIMapLocation>();
        mapLocations.First().transform.Find("TapHint").gameObject.SetActive(GameData.GetTravelledDistanceTotal() < 1); // remove tap hint after user travelled a meter

        locationMilestones = new MilestoneMarker[ThemeMapDatabase.instance.GetFinalLevelIndex()][];
        milestoneMarkerRoot = scrollview.content.Find("Milestones");
        // Templates are picked by casting MapMilestone.Type to int, so their child order must
        // match that enum.
        milestoneMarkerTemplates = milestoneMarkerRoot.GetChildren(true);
        milestonePopup = new MilestonePopup(transform.Find("Canvas/MilestonePopup"));

        for (int i = 0; i < mapLocations.Length; i++)
        {
            // setup map node
            int index = i;
            // Copying i into index gives each lambda its own value. The for-loop variable is
            // shared across iterations, so capturing it directly would make every node open the
            // same location.
            mapLocations[i].Initialize(() => OpenMapLocation(index));

            if (i < mapLocations.Length - 1)
            {
                // setup milestones
                var list = MapMilestoneInfoSet.instance.GetMilestonesInRange(locations[i].unlockDistance, locations[i + 1].unlockDistance);
                locationMilestones[i] = new MilestoneMarker[list.Length];

                for (int j = 0; j < list.Length; j++)
                {
                    // Each marker is a new instance of its type's template, parented under the
                    // Milestones root.
                    locationMilestones[i][j] = new MilestoneMarker(Instantiate(milestoneMarkerTemplates[(int)list[j].type], milestoneMarkerRoot), list[j]);
                }
            }
        }

        lineEndCap = scrollview.content.Find("LineEndCap"); // marks the end of the travelled road

        // setup action to continue button
        continueBtnObj = transform.Find("Canvas/Continue").gameObject;
        continueBtnObj.Get<Button>().Set(Back);

        backBtnObj = transform.Find("Canvas/Back").gameObject;
        backBtnObj.Get<Button>().Set(Back);

    }

    /// <summary>
    /// Loads image bytes stored as a TextAsset and decodes them at runtime. LoadImage replaces the
    /// initial 2x2 size with the decoded image's dimensions. The pivot Vector2.zero puts the
    /// sprite's origin at its bottom-left corner.
    /// </summary>
    private Sprite GetLogoSprite()
    {
        TextAsset file = Resources.Load<TextAsset>(Global.ResourceRoot + "/Map/Images/Faily_Logo_color.png");
        var tex = new Texture2D(2, 2);

        tex.LoadImage(file.bytes);

        Rect rect = new Rect(0, 0, tex.width, tex.height);
        Vector2 origin = Vector2.zero;

        return Sprite.Create(tex, rect, origin);
    }

    /// <summary>
    /// Rebuilds the map from the applied distance, meaning the progress already shown. It locks
    /// every node after the segment containing that distance, sets road fills, labels and marker
    /// positions, and selects the current theme's node. It then fades out the logo and calls
    /// onComplete. It activates the object and calls Setup itself, so it works on an inactive map.
    /// </summary>
    void CreateInitialState(Action onComplete = null)
    {
        gameObject.SetActive(true);
        Setup();

        float appliedDistance = GameData.GetAppliedDistanceTotal(); // the milestone the player has last played

        BrakesThemeInfo currentTheme = ThemeInfo.current as BrakesThemeInfo;

        // Reset on every call; the loop relies on -1 meaning the farthest location has not been
        // found yet.
        currentLocationIndex = farthestUnlockedLocationIndex = -1;
        for (int i = 0; i < mapLocations.Length; i++)
        {
            var mapNode = mapLocations[i];

            // locations after the farthest unlocked one are locked
            mapNode.SetLocked(farthestUnlockedLocationIndex != -1, animate: false);

            if (farthestUnlockedLocationIndex == -1)
            {
                var vehicles = VehicleInfoSet.instance.GetThemeLocationVehicles(i);
                var costumes = CostumeInfoSet.instance.GetThemeLocationCostumes(i);

                // Label shows owned over total items. Example: 2 of 3 vehicles and 1 of 4 costumes
                // owned gives "3/7".
                int ownedCount = Array.FindAll(vehicles, vehicle => GameData.GetVehicleAvailable(vehicle.index)).Length +
                                 Array.FindAll(costumes, costume => GameData.GetCostumeAvailable(costume.index)).Length;

                mapNode.SetLabel(ownedCount + "/" + (vehicles.Length + costumes.Length));

                if (i < mapLocations.Length - 1)
                {
                    float nextLocationDistance = locations[i + 1].unlockDistance;

                    // Example: location i at 1000, i + 1 at 2000 and applied distance 1400 make
                    // this the current segment. The road fills to 0.4, the cap moves to the fill's
                    // end and the next node reads 600 to go.
                    if (appliedDistance < nextLocationDistance) // are we in this field?
                    {
                        mapNode.SetProgression(GetRoadProgression(i, appliedDistance));
                        lineEndCap.position = mapNode.progressionLine.endPosition;
                        
                        farthestUnlockedLocationIndex = i;

                        mapLocations[i + 1].SetLabel(Translation.Format("mapscreen.mtogo", Mathf.FloorToInt(nextLocationDistance - appliedDistance)));
                    }
                    else
                    {
                        // Segments already passed are drawn full.
                        mapNode.SetProgression(1);
                    }
                }
                else
                {
                    // Reached only when the applied distance is at or past every earlier
                    // next-location distance, so the last location counts as unlocked.
                    farthestUnlockedLocationIndex = i;
                    lineEndCap.gameObject.SetActive(false); // this is the last location, hide the end progression cap
                }

                // remember the location of the current theme
                if (currentLocationIndex == -1 && locations[i].theme.name == currentTheme.name)
                    currentLocationIndex = i;
            }


            // place milestone markers along the road of this location
            if (i < mapLocations.Length - 1)
            {
                var milestones = locationMilestones[i];

                for (int j = 0; j < milestones.Length; j++)
                {
                    var marker = milestones[j];

                    // Milestones already passed are hidden. Each remaining one is placed on this
                    // segment's road at the progression of its own unlock distance.
                    if (appliedDistance > marker.data.unlockDistance)
                    {
                        marker.SetActive(false);
                    }
                    else
                    {
                        float markerProgression = GetRoadProgression(i, marker.data.unlockDistance);
                        Vector3 position = mapLocations[i].progressionLine.GetLinePositionAt(markerProgression);

                        marker.SetPosition(position);

                        // Markers on segments the applied distance has not reached show the locked
                        // overlay. ShowSessionProgress clears it when their location unlocks.
                        if (appliedDistance < locations[i].unlockDistance)
                            marker.SetLocked(true);
                    }
                }
            }
        }

        // *** OPEN MAP ***

        // fall back to the first location
        if (currentLocationIndex == -1)
            currentLocationIndex = 0;

        var currentNode = mapLocations[currentLocationIndex];
        currentNode.SetSelected(true);
        scrollview.CenterOn(lineEndCap.position); // focus on the end of the travelled road

        StartCoroutine(WaitToFadeLogo(onComplete));
    }

    /// <summary>
    /// Waits for map node images to load, enables roads and fades the screen in. Then, once only,
    /// it fades out the splash panel; after the panel is deactivated, later calls go straight to
    /// onComplete.
    /// </summary>
    IEnumerator WaitToFadeLogo(Action onComplete)
    {
        float time = Time.time; // loading time screen (magic number to make the logo be appreciated)

        yield return null; // wait to load everything that was needed

        // UIMapLocation.imagesLoading is a static counter, so this waits for every map node's
        // images.
        while (UIMapLocation.imagesLoading > 0)
            yield return 0;

        for (int i = 0; i < mapLocations.Length; i++) // but need to mimic vehicle/theme scene loading:
            mapLocations[i].EnableRoads(true);

        yield return null; // wait to apply changes...

        yield return Fader.instance.FadeIn(0.25f);

        if (logoPanelImg.gameObject.activeSelf)
        {
            if (firstLoad)
            {
                // hold the logo a little bit more
                while (Time.time - time < 2)
                    yield return null;

                firstLoad = false;
            }

            // fade out the images

            float t = 0;

            loadingText.GetComponent<TweenColor>().enabled = false;

            while (t < 1)
            {
                logoImg.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), t);
                logoPanelImg.color = Color.Lerp(Color.black, Color.clear, t);
                loadingText.color = Color.Lerp(Color.black, Color.clear, t);
                // Advancing t by twice deltaTime makes the fade last about half a second.
                t += Time.deltaTime * 2;
                yield return null;
            }

            logoPanelImg.gameObject.SetActive(false);
        }

        if (onComplete != null)
            onComplete();
    }


    /// <summary>
    /// Converts a distance into 0..1 along the road from location nodeIndex to nodeIndex + 1.
    /// Example: bounds 1000 and 2000 with distance 1250 give 0.25. Distances outside the segment
    /// clamp to 0 or 1. nodeIndex + 1 must be a valid location index.
    /// </summary>
    float GetRoadProgression(int nodeIndex, float distance)
    {
        float unlockDistance = locations[nodeIndex].unlockDistance;
        float nextUnlockDistance = locations[nodeIndex + 1].unlockDistance;

        float roadProg = (distance - unlockDistance) / (nextUnlockDistance - unlockDistance);

        return Mathf.Clamp01(roadProg);
    }

    /// <summary>
    /// Entered from OpenMap when the travelled distance is ahead of the applied one. Buttons,
    /// scrolling and node taps are disabled here. ShowSessionProgress re-enables them, and it
    /// starts only after the initial state is built and the logo has faded.
    /// </summary>
    public void ShowDistanceUpdate()
    {
        state = State.TransitionLocked;
        CreateInitialState(() => StartCoroutine(ShowSessionProgress()));

        continueBtnObj.SetActive(false);
        scrollview.enabled = false;
        backBtnObj.SetActive(false);
        for (int i = 0; i < mapLocations.Length; i++)
            mapLocations[i].EnableInteraction(false);
    }

    /// <summary>
    /// Animates from the applied distance to the travelled distance one segment at a time. On each
    /// segment it lerps the road fill, moves the cap and scroll, and pauses for milestone popups as
    /// their distances are crossed. When a segment ends at a newly reached location, it shows the
    /// unlock postcard and the location's first vehicle and costume, unlocks the location's markers
    /// and selects its node.
    /// </summary>
    IEnumerator ShowSessionProgress()
    {
        float currentDistance = GameData.GetAppliedDistanceTotal();
        float finalDistance = GameData.GetTravelledDistanceTotal();
        // Gives the last location whose unlock distance is at or below the distance: FindIndex
        // finds the first one beyond it, minus one. Example: unlocks at 0, 1000 and 2000 with
        // distance 1500 give 2 - 1 = 1.
        int locationIndex = Array.FindIndex(locations, data => data.unlockDistance > currentDistance) - 1;
        int finalLocationIndex = Array.FindIndex(locations, data => data.unlockDistance > finalDistance) - 1;

        // A negative result means no location lies beyond the travelled distance, so the final
        // level becomes the target.
        if (finalLocationIndex < 0)
            finalLocationIndex = ThemeMapDatabase.instance.GetFinalLevelIndex();

        var nextMilestone = MapMilestoneInfoSet.instance.GetNextMilestone(currentDistance);

        while (locationIndex <= finalLocationIndex)
        {
            bool hasNextNode = locationIndex + 1 < locations.Length;
            var mapNode = mapLocations[locationIndex];
            var targetNode = hasNextNode ? mapLocations[locationIndex + 1] : null;

            if (locationIndex + 1 < locations.Length)
            {
                float nextLocationDistance = locations[locationIndex + 1].unlockDistance;
                float startDistance = currentDistance;
                // The segment ends at the next location or at the travelled distance, whichever
                // comes first. A full segment leaves currentDistance at the next location's unlock
                // distance for the next iteration.
                float endDistance = Mathf.Min(finalDistance, nextLocationDistance);
                float startProgression = GetRoadProgression(locationIndex, startDistance);
                float endProgression = GetRoadProgression(locationIndex, endDistance);

                float t = 0;

                while (t < 1)
                {
                    // t advances by deltaTime / distanceAnimationDuration, so each segment takes
                    // about that many seconds whatever its length. With 0.5 at 60 fps, that is
                    // about 30 frames.
                    t = Mathf.Clamp01(t + Time.deltaTime * (1f / distanceAnimationDuration));
                    float currentProgression = Mathf.Lerp(startProgression, endProgression, t);
                    mapNode.SetProgression(currentProgression);
                    Vector3 position = mapNode.progressionLine.endPosition;
                    lineEndCap.position = position;
                    scrollview.CenterOn(position);
                    currentDistance = Mathf.Lerp(startDistance, endDistance, t);

                    // The popup coroutine is awaited inside the lerp loop, so the road animation
                    // pauses while the milestone is on screen.
                    if (nextMilestone != null && currentDistance >= nextMilestone.unlockDistance)
                    {
                        yield return StartCoroutine(ShowMilestoneUnlock(nextMilestone));

                        // fetch new next milestone
                        nextMilestone = MapMilestoneInfoSet.instance.GetNextMilestone(currentDistance);
                    }

                    // This branch runs only when a next location exists, so targetNode is set
                    // here.
                    targetNode.SetLabel(Translation.Format("mapscreen.mtogo", Mathf.FloorToInt(nextLocationDistance - currentDistance)));

                    yield return null;
                }
            }

            // Only segments that end at a location reached this session unlock it; the last
            // segment just animates partway.
            if (locationIndex < finalLocationIndex)
            {
                yield return StartCoroutine(ShowLocationUnlock(locations[locationIndex + 1]));

                // show costume+vehicle milestone
                string freeVehicleID = VehicleInfoSet.instance.GetThemeLocationVehicles(locationIndex + 1).First().id;
                var vehicleMilestone = new MapMilestone(freeVehicleID, MapMilestone.Type.Vehicle, -1);
                yield return StartCoroutine(ShowMilestoneUnlock(vehicleMilestone));

                string freeCostumeID = CostumeInfoSet.instance.GetThemeLocationCostumes(locationIndex + 1).First().GetId();
                var costumeMilestone = new MapMilestone(freeCostumeID, MapMilestone.Type.Costume, -1);
                yield return StartCoroutine(ShowMilestoneUnlock(costumeMilestone));

                // unlock milestones
                if (locationIndex + 1 < locationMilestones.Length)
                {
                    for (int i = 0; i < locationMilestones[locationIndex + 1].Length; i++)
                        locationMilestones[locationIndex + 1][i].SetLocked(false);
                }

                mapNode.SetSelected(false);

                if (hasNextNode)
                {
                    targetNode.SetLocked(false, animate: true);
                    targetNode.SetSelected(true);
                    targetNode.SetLabel(null);

                    // switch to the theme of the farthest reached location
                    if (!madeIAPProgress)  
                    {
                        BrakesThemeInfo nextTheme = locations[finalLocationIndex].theme;
                        int nextIndex = Array.FindIndex(ThemeInfoSet.instance.data, data => data == nextTheme);

                        ThemeInfo.SetTheme(nextIndex);
                        ThemeInfo.SetThemePreference(nextIndex);
                    }
                }
            }

            locationIndex++;
        }

        scrollview.enabled = true;
        // Runs only after every popup has been dismissed. OpenMap compares travelled against
        // applied distance to decide whether to replay this animation.
        ThemeMapDatabase.ApplyDistanceUpdate();
        for (int i = 0; i < mapLocations.Length; i++)
            mapLocations[i].EnableInteraction(true);
        backBtnObj.SetActive(true);

        // play more button shows in game over only
        if (GameManager.gameOver)
            continueBtnObj.SetActive(true);
        else
            state = State.Free;
    }

    /// <summary>
    /// Show loads assets asynchronously and activates the postcard when they arrive. The first wait
    /// covers that load; the second waits for the player to close the postcard.
    /// </summary>
    IEnumerator ShowLocationUnlock(ThemeMapDatabase.MapLocation location)
    {
        unlockPostcard.Show(location);
        yield return new WaitUntil(() => unlockPostcard.active);

        while (unlockPostcard.active)
            yield return null;
    }

    /// <summary>
    /// Fill activates the popup synchronously, so this loop waits until the player presses Done.
    /// </summary>
    IEnumerator ShowMilestoneUnlock(MapMilestone data)
    {
        milestonePopup.Fill(data);

        while (milestonePopup.active)
            yield return null;
    }

    /// <summary>
    /// Opens the map. When openLocation is given, that location's popup is opened after the initial
    /// state is built. A pending distance update takes priority, and openLocation is then ignored.
    /// </summary>
    public void OpenMap(int openLocation = -1)
    {
        gameObject.SetActive(true);
        if (!setup)
            Setup();

        state = State.Free;

        if (GameData.GetTravelledDistanceTotal() > GameData.GetAppliedDistanceTotal() && // played distance isn't updated on map yet
            GameData.GetAppliedDistanceTotal() < ThemeMapDatabase.instance.GetFurthestDistance()) // didn't find the end of maps yet
        {
            ShowDistanceUpdate();
            return;
        }
        else
        {
            CreateInitialState();
        }

        // Opened after the initial state, which picks the current theme's location.
        if (openLocation != -1)
        {
            OpenMapLocation(openLocation);
        }

        continueBtnObj.SetActive(false);
        scrollview.enabled = true;
        backBtnObj.SetActive(true);
    }

    /// <summary>
    /// Selects a location and opens its popup with the location's vehicles and costumes. Locked is
    /// decided from travelled rather than applied distance, so a location reached last session
    /// already shows as unlocked while the update animates.
    /// </summary>
    void OpenMapLocation(int index)
    {
        // while the distance update is shown only the next location can be opened
        if (state == State.TransitionLocked && index != farthestUnlockedLocationIndex + 1)
            return;

        var mapLocation = mapLocations[index];

        // center on clicked element
        scrollview.CenterOn(mapLocation.transform.position);

        currentLocationIndex = index;
        // Drops pending icon renders from the previously opened location; the popup pushes new
        // ones as it fills its tiles.
        imageFillRequests.Clear();

        int location = currentLocationIndex;
        ThemeMapDatabase.MapLocation locationInfo = locations[currentLocationIndex];

        var vehicles = VehicleInfoSet.instance.GetThemeLocationVehicles(location);
        var costumes = CostumeInfoSet.instance.GetThemeLocationCostumes(location);

        bool locked = GameData.GetTravelledDistanceTotal() < locations[index].unlockDistance;

        // Play is offered only in the Free state and only for unlocked locations.
        locationPostcardMenu.Show(locationInfo, vehicles, costumes, locked, state == State.Free, location);
    }

    /// <summary>
    /// Called by LocationPopup for each tile. The sprite reaches onComplete later, when Update pops
    /// this request.
    /// </summary>
    void CreateImageFillRequest(int index, ItemPreviewSystem.ItemType type, bool secretShader, Action<Sprite> onComplete)
    {
        imageFillRequests.Push(new ImageFillRequest(onComplete, type, index, secretShader ? secretItemMaterial : null));
    }

    /// <summary>
    /// Runs the same sequence as ShowDistanceUpdate and also sets madeIAPProgress, so the session
    /// animation leaves the theme alone.
    /// </summary>
    public void ShowDistanceFromPurchase(float purchaseDistance)
    {
        // calculate the distance driven since purchase
        float appliedGlobalDistance = GameData.GetTravelledDistanceTotal() - purchaseDistance;
        state = State.TransitionLocked;

        CreateInitialState(() => StartCoroutine(ShowSessionProgress()));

        continueBtnObj.SetActive(false);
        scrollview.enabled = false;
        backBtnObj.SetActive(false);
        madeIAPProgress = true;
        for (int i = 0; i < mapLocations.Length; i++)
            mapLocations[i].EnableInteraction(false);
    }

    /// <summary>
    /// Unlock card for a newly reached location. The graphics are registered in the same order as
    /// the values Show passes to FillGraphics: icon, name, tagline, photo.
    /// </summary>
    private class PostcardPopup : FilledGraphicItem
    {
        public PostcardPopup(Transform root) : base(root)
        {
            AddGraphic(root.Get<Image>("Panel/Card/Stamp/Icon"));
            AddGraphic(root.Get<Text>("Panel/Card/Name/Value"));
            AddGraphic(root.Get<Text>("Panel/Card/Name/Note"));
            AddGraphic(root.Get<Image>("Panel/Card/Photo/Frame/Image"));

            root.Get<Button>("Panel/Close").Set(Hide);
        }

        /// <summary>
        /// Analytics fires at once, but the card becomes active only when LoadAssetsAsync calls
        /// back.
        /// </summary>
        public void Show(ThemeMapDatabase.MapLocation location)
        {
            Analytics.UnlockTheme(location.theme.themeUIname);

            location.LoadAssetsAsync(() =>
            {
                FillGraphics(location.iconSprite, location.name, location.tagline, location.photoSprite);

                SetActive(true);
            });
        }

        public void Hide()
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// Location detail popup with a photo header, Play and Close buttons, and a two-tab grid of
    /// vehicle and costume tiles. Tiles are cloned on demand from a hidden template and reused, and
    /// their icons are requested through the map's render stack.
    /// </summary>
    private class LocationPopup : FilledGraphicItem
    {
        private Action<int, ItemPreviewSystem.ItemType, bool, Action<Sprite>> onStoreIconFillRequest;
        private Action<int, int> onItemSelected;

        private List<StoreTile> storeTiles;
        private Transform storeContentRoot;
        private Transform storeItemTemplate;

        private int shopState = -1; // 0 - vehicles, 1 - costumes
        private int themeIdx;
        private GameObject[] shopTabsSelected;

        private VehicleInfo[] vehicles;
        private CostumeItemInfo[] costumes;

        private Button playBtn;

        private bool locationLocked;

        private CanvasGroup loadingPanel;
        private CanvasGroup contentPanel;
        private TweenScale loadingScaleTween;

        /// <summary>
        /// A struct that only holds references, so copies kept in storeTiles and captured in
        /// callbacks all act on the same tile objects.
        /// </summary>
        private struct StoreTile
        {
            private GameObject obj;
            public Image icon;
            private GameObject lockedObj;
            private GameObject unlockedObj;
            private GameObject loadingObj;
            private GameObject freeObj;
            private GameObject[] tierObjs;


            public StoreTile(Transform root)
            {
                obj = root.gameObject;
                icon = root.Get<Image>("Icon");
                lockedObj = root.Find("Locked").gameObject;
                unlockedObj = root.Find("Owned").gameObject;
                loadingObj = root.Find("Loading").gameObject;
                freeObj = root.Find("Free").gameObject;

                tierObjs = root.Find("Tier").gameObject.GetChildren(true);
            }

            /// <summary>
            /// Shows the loading indicator and hides the icon until SetIconSprite arrives. One Tier
            /// child is enabled: 2 for secret, 1 for special, otherwise 0, with secret winning over
            /// special.
            /// </summary>
            public void Fill(bool unlocked, bool special, bool secret, bool free)
            {
                icon.enabled = false;
                loadingObj.SetActive(true);
                unlockedObj.SetActive(unlocked);
                lockedObj.SetActive(!unlocked);
                freeObj.SetActive(free);

                int tier = secret ? 2 : special ? 1 : 0;
                tierObjs.EnableOnly(tier);

                SetActive(true);
            }

            public void SetIconSprite(Sprite sprite, bool locked)
            {
                icon.sprite = sprite;
                // Locked icons are tinted black, leaving a silhouette.
                icon.color = locked ? Color.black : Color.white;
                icon.enabled = true;
                loadingObj.SetActive(false);
            }

            public void SetActive(bool on)
            {
                obj.SetActive(on);
            }
        }

        /// <summary>
        /// Five graphics are registered, matching the order of the five values Show passes to
        /// FillGraphics.
        /// </summary>
        public LocationPopup(Transform root, Action onPlay, Action<int, int> onItemSelected, Action<int, ItemPreviewSystem.ItemType, bool, Action<Sprite>> onStoreIconRequest) : base(root)
        {
            AddGraphic(root.Get<Image>("Panel/Photo/Icon"));
            AddGraphic(root.Get<Text>("Panel/Name/Value"));
            AddGraphic(root.Get<Text>("Panel/Name/Note"));
            AddGraphic(root.Get<Image>("Panel/Photo/Frame/Image"));
            AddGraphic(root.Get<Image>("Panel/BackgroundTexture"));

            playBtn = root.Get<Button>("Panel/Options/Play");
            playBtn.Set(() =>
            {
                onPlay();
            });
            root.Get<Button>("Panel/Options/Close").Set(Hide);

            #region Stuff
            
            contentPanel = root.Get<CanvasGroup>("Panel");
            loadingPanel = root.Get<CanvasGroup>("LoadingPanel");
            loadingScaleTween = loadingPanel.transform.GetComponent<TweenScale>();
            shopTabsSelected = new GameObject[]
            {
                root.Find("Panel/Tabs/Cars/Selected").gameObject,
                root.Find("Panel/Tabs/Costumes/Selected").gameObject,
            };
            root.Get<Button>("Panel/Tabs/Cars").Set(() => ShowStore(0));
            root.Get<Button>("Panel/Tabs/Costumes").Set(() => ShowStore(1));

            storeContentRoot = root.Find("Panel/Items");
            // The first child of Items is the tile template; it stays hidden and only its clones
            // are shown.
            storeItemTemplate = storeContentRoot.GetChild(0);
            storeItemTemplate.gameObject.SetActive(false);
            storeTiles = new List<StoreTile>();

            this.onStoreIconFillRequest = onStoreIconRequest;
            this.onItemSelected = onItemSelected;

            #endregion
        }

        /// <summary>
        /// Starts with the loading panel visible and the content hidden, then lays out the vehicle
        /// tab. WaitToFadeInShop later swaps the two panels, running as a coroutine on
        /// Global.instance.
        /// </summary>
        public void Show(ThemeMapDatabase.MapLocation location, VehicleInfo[] vehicles, CostumeItemInfo[] costumes, bool locked, bool transitionsAllowed, int idx)
        {
            location.LoadAssetsAsync(() => FillGraphics(location.iconSprite, location.name, location.tagline, location.photoSprite, location.backgroundSprite));

            this.vehicles = vehicles;
            this.costumes = costumes;
            locationLocked = locked;
            contentPanel.alpha = 0;
            loadingPanel.alpha = 1;
            SetActive(true);
            contentPanel.gameObject.SetActive(false);
            loadingPanel.gameObject.SetActive(true);
            ShowStore(0);
            playBtn.gameObject.SetActive(transitionsAllowed && !locationLocked);
            themeIdx = idx;

            Global.instance.StartCoroutine(WaitToFadeInShop());
        }

        void OnFillGraphicTiles(object[] data, Action<object> onIteration)
        {
            for (int i = 0; i < Mathf.Max(data.Length, storeTiles.Count); i++)
            {
                var storeTile = GetItem(i);

                if (i < data.Length)
                {
                    onIteration(data[i]);
                }
                else
                {
                    storeTile.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Fills tiles for tab 0 (vehicles) or 1 (costumes). The loop runs to the larger of item
        /// count and tile count, so tiles left over from a longer list are hidden. Example: 5 tiles
        /// and 3 costumes fill tiles 0-2 and hide 3-4.
        /// </summary>
        private void ShowStore(int itemType)
        {
            shopState = itemType;
            bool vehicleType = itemType == 0;

            int itemCount = vehicleType ? vehicles.Length : costumes.Length;

            for (int i = 0; i < Mathf.Max(itemCount, storeTiles.Count); i++)
            {
                var shopTile = GetItem(i);

                if (i < itemCount)
                {
                    int index = vehicleType ? vehicles[i].index : costumes[i].index;
                    // Every item shows as not owned while the location is locked.
                    bool unlocked = !locationLocked && (vehicleType ? GameData.GetVehicleAvailable(index) : GameData.GetCostumeAvailable(index));
                    bool special = vehicleType ? vehicles[i].special : costumes[i].specialAbility != CrashEffect.Effect.None;
                    bool secret = vehicleType ? vehicles[i].available_secret : false;
                    bool free = i == 0;

                    shopTile.Fill(unlocked, special, secret, free);

                    // For costumes the driver value is cast straight to
                    // ItemPreviewSystem.ItemType, so their numeric values must line up.
                    var loadingType = vehicleType ? ItemPreviewSystem.ItemType.Vehicle : (ItemPreviewSystem.ItemType)costumes[i].driver;

                    // The callback captures this tile. Slot 0 keeps its normal tint even at a
                    // locked location.
                    onStoreIconFillRequest(index, loadingType, secret, (sprite) => shopTile.SetIconSprite(sprite, !free && locationLocked));
                }
                else
                {
                    shopTile.SetActive(false);
                }
            }

            shopTabsSelected.EnableOnly(itemType);
        }

        void ShowPack()
        {
            PackScreen.lastTheme = themeIdx;
            AllPacksScreen.instance.packContentsScreen.SkinPack(ThemeMapDatabase.instance.content[themeIdx].backgroundSprite);
            AllPacksScreen.instance.GoToPack(ThemeMapDatabase.instance.content[themeIdx].themePackID);
            GameManager.instance.worldMap.gameObject.SetActive(false);
        }

        IEnumerator WaitToFadeInShop()
        {
            yield return 0; // wait to remove panel size = 0 (tween scheduled, however)
            // Waits until location textures, queued icon renders and the loading panel's scale
            // tween have all finished.
            yield return new WaitWhile(() => ThemeMapDatabase.texturesLoading > 0 || WorldMap.instance.imageFillRequests.Count > 0 || loadingScaleTween.isPlaying);
            contentPanel.gameObject.SetActive(true);

            float t = 0;
            float speed = 2;

            while (t < 1)
            {
                loadingPanel.alpha = Mathf.Lerp(1, 0, t);
                contentPanel.alpha = Mathf.Lerp(0, 1, t);
                t += Time.deltaTime * speed;
                yield return null;
            }

            loadingPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates a tile only when index equals the current count. Callers must therefore ask for
        /// indices in increasing order from 0, as the loops in ShowStore do.
        /// </summary>
        private StoreTile GetItem(int index)
        {
            if (index == storeTiles.Count)
            {
                var newTransform = UnityEngine.Object.Instantiate(storeItemTemplate, storeContentRoot);

                // The button keeps its slot index, and ItemSelected resolves it against whichever
                // tab is current.
                newTransform.Get<Button>().Set(() => ItemSelected(index));

                storeTiles.Add(new StoreTile(newTransform));
            }

            return storeTiles[index];
        }

        /// <summary>
        /// Ignored at locked locations. Otherwise it passes the tab (0 or 1) and the item index to
        /// OpenThemeShop.
        /// </summary>
        void ItemSelected(int slotIndex)
        {
            if (locationLocked)
                return;

            int index = shopState == 0 ? vehicles[slotIndex].index : costumes[slotIndex].index;
            onItemSelected(shopState, index);
        }

        public void Hide()
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// Reward popup for one milestone. Fill picks sprite, text, tint and an optional equip action
    /// from the milestone type, and Done closes the popup.
    /// </summary>
    private class MilestonePopup : FilledGraphicItem
    {
        private GameObject equipBtnObj;
        private Action onEquipAction;
        private string analyticsTag = string.Empty;
        private Image image;
        private Sprite coinSprite;

        private Image armorImage;
        private Image shieldImage;
        private Image lmgImage;
        private Image missileImage;

        public MilestonePopup(Transform root) : base(root)
        {
            image = root.Get<Image>("Panel/Photo/Frame/Image");
            // The sprite assigned in the prefab is kept as the coin icon before image is reused
            // for other rewards.
            coinSprite = image.sprite;
            AddGraphic(image);
            AddGraphic(root.Get<Text>("Panel/Photo/Name"));
            equipBtnObj = root.Find("Panel/Options/Equip").gameObject;
            equipBtnObj.Get<Button>().Set(OnEquipPressed);
            root.Get<Button>("Panel/Options/Done").Set(OnDonePressed);

            armorImage = root.Get<Image>("Panel/Photo/Frame/Armor");
            shieldImage = root.Get<Image>("Panel/Photo/Frame/Shield");
            lmgImage = root.Get<Image>("Panel/Photo/Frame/LMG");
            missileImage = root.Get<Image>("Panel/Photo/Frame/Missile");
        }

        public void Fill(MapMilestone data)
        {
            transform.Find("Panel").localScale = Vector3.zero;

            Sprite sprite = null;
            string tag = null;
            // Cleared so that types without an equip action hide the Equip button below.
            onEquipAction = null;

            switch (data.type)
            {
                case MapMilestone.Type.Coins:
                {
                    sprite = coinSprite;
                    tag = Translation.Format("mapscreen.milestone.coins", data.value);
                    image.color = Color.white;
                    analyticsTag = "coins." + data.value;
                    break;
                }

                case MapMilestone.Type.Costume:
                {
                    CostumeItemInfo costume = CostumeInfoSet.instance.GetData(data.value);
                    // Driver 0 selects the male costume preview, and any other value the female
                    // one.
                    var type = costume.driver == 0 ? ItemPreviewSystem.ItemType.MaleCostume : ItemPreviewSystem.ItemType.FemaleCostume;
                    sprite = ItemPreviewSystem.instance.CreateItemSprite(type, costume.index, 512);
                    tag = costume.label;
                    image.color = Color.white;
                    onEquipAction = () =>
                    {
                        GameData.SetDriver(costume.driver);
                        GameData.SetCostume(costume.driver, costume.index);
                    };
                    analyticsTag = costume.GetCostumeID();
                    break;
                }

                case MapMilestone.Type.Vehicle:
                {
                    VehicleInfo vehicle = VehicleInfoSet.instance.GetData(data.value);
                    sprite = ItemPreviewSystem.instance.CreateItemSprite(ItemPreviewSystem.ItemType.Vehicle, vehicle.index, 512);
                    tag = vehicle.label;
                    image.color = Color.white;
                    onEquipAction = () =>
                    {
                        GameData.SetVehicle(vehicle.index);
                    };
                    analyticsTag = vehicle.id;
                    break;
                }

                case MapMilestone.Type.Armor:
                {
                    sprite = armorImage.sprite;
                    image.color = armorImage.color;
                    tag = Translation.Format("mapscreen.milestone.armor", data.value);
                    // Equipping an ability reward calls SetIAPItemDuration on the player vehicle's
                    // ability manager for that ability.
                    onEquipAction = () => GameManager.instance.playerVehicle.abilityManager.SetIAPItemDuration(Vehicle.Ability.Armor);
                    analyticsTag = "armors." + data.value;
                    break;
                }

                case MapMilestone.Type.Shields:
                {
                    sprite = shieldImage.sprite;
                    image.color = shieldImage.color;
                    tag = Translation.Format("mapscreen.milestone.shield", data.value);
                    onEquipAction = () => GameManager.instance.playerVehicle.abilityManager.SetIAPItemDuration(Vehicle.Ability.Shield);
                    analyticsTag = "shields." + data.value;
                    break;
                }

                case MapMilestone.Type.LMG:
                {
                    sprite = lmgImage.sprite;
                    image.color = lmgImage.color;
                    tag = Translation.Format("mapscreen.milestone.lmg", data.value);
                    onEquipAction = () => GameManager.instance.playerVehicle.abilityManager.SetIAPItemDuration(Vehicle.Ability.LMG);
                    analyticsTag = "lmgs." + data.value;
                    break;
                }

                case MapMilestone.Type.Rockets:
                {
                    sprite = missileImage.sprite;
                    image.color = missileImage.color;
                    tag = Translation.Format("mapscreen.milestone.missiles", data.value);
                    onEquipAction = () => GameManager.instance.playerVehicle.abilityManager.SetIAPItemDuration(Vehicle.Ability.Missiles);
                    analyticsTag = "rockets." + data.value;
                    break;
                }
            }

            FillGraphics(sprite, tag);
            equipBtnObj.SetActive(onEquipAction != null);
            SetActive(true);
        }

        /// <summary>
        /// Equip can be pressed once, since the button hides itself. The popup stays open until
        /// Done.
        /// </summary>
        void OnEquipPressed()
        {
            onEquipAction();
            equipBtnObj.SetActive(false);
            Analytics.CompletedMapMilestone(analyticsTag, true);
        }

        void OnDonePressed()
        {
            SetActive(false);
            Analytics.CompletedMapMilestone(analyticsTag, false);
        }
    }

    /// <summary>
    /// Road marker for one milestone; the constructor activates the instance so it shows until
    /// CreateInitialState hides or places it.
    /// </summary>
    private struct MilestoneMarker
    {
        public MapMilestone data;
        public GameObject gameObject;
        private Transform root;
        private GameObject lockedObj;

        public MilestoneMarker(Transform root, MapMilestone data)
        {
            this.root = root;
            gameObject = root.gameObject;
            lockedObj = root.Find("Locked").gameObject;
            gameObject.SetActive(true);
            this.data = data;
        }

        public void SetPosition(Vector3 position)
        {
            root.position = position;
        }

        public void SetLocked(bool locked)
        {
            lockedObj.SetActive(locked);
        }

        public void SetActive(bool on)
        {
            gameObject.SetActive(on);
        }
    }

    /// <summary>
    /// Deferred icon render. Invoke fetches a preview object for the item with the optional
    /// material, renders it into a 256-size sprite and passes that sprite to onComplete.
    /// </summary>
    private struct ImageFillRequest
    {
        private Action<Sprite> onComplete;
        private ItemPreviewSystem.ItemType type;
        private int index;
        private Material material;

        public ImageFillRequest(Action<Sprite> onComplete, ItemPreviewSystem.ItemType type, int index, Material overrideMaterial = null)
        {
            this.onComplete = onComplete;
            this.type = type;
            this.index = index;
            material = overrideMaterial;
        }

        public void Invoke()
        {
            var preview = ItemPreviewSystem.instance.GetPreviewObject(type, index, material);
            onComplete(ItemPreviewSystem.instance.CreateItemSprite(preview, 256));
        }
    }
}
