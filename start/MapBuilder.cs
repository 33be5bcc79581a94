// The world map: its canvas with the location nodes on a scrolling road, the milestone marker
// templates, the location, unlock and milestone popups, and the loading logo.
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class MapBuilder
{
	/// <summary>
	/// The vertical gap between map nodes in canvas units. The content is Step * 7 = 2800 units
	/// tall, however many locations there are.
	/// </summary>
	const float Step = 400f;

	/// <summary>Builds the map's root object (inactive) and returns its WorldMap.</summary>
	public static WorldMap Build() {
		GameObject root = Inactive(Node(null, "WorldMap"));
		WorldMap map = Add<WorldMap>(root);
		map.database = ThemeMapDatabase.instance;
		map.secretItemMaterial = Resources.Load<Material>(Global.ResourceRoot + "/Materials/SecretCar");
		// A portrait canvas of 1080 by 1920. The true flag gives it a RectTransform, which Size
		// needs.
		Transform canvas = Size(Add<Canvas>(root.transform, "Canvas", true).gameObject, 1080, 1920);

		ScrollRect area = Add<ScrollRect>(canvas, "Area");
		Size(area.gameObject, 1080, 1920);
		area.horizontal = false;
		area.viewport = Size(Node(canvas, "Area/Viewport"), 1080, 1920);
		area.content = Size(Node(area.viewport, "Content"), 1080, Step * 7);
		ThemeMapDatabase.MapLocation[] locations = ThemeMapDatabase.instance.GetAllValidLocations();
		for (int i = 0; i < locations.Length; i++)
			Location(area.content, locations[i].id, i - locations.Length / 2f, i == 0, i == locations.Length - 1);
		Transform markers = Node(area.content, "Milestones").transform;
		// One inactive marker template for each MapMilestone.Type name. Its Type label shows that
		// name and its Locked label starts hidden.
		foreach (string type in Enum.GetNames(typeof(MapMilestone.Type))) {
			Transform marker = Inactive(Add<Image>(markers, type).gameObject).transform;
			Label(marker, "Type", type);
			Inactive(Label(marker, "Locked", "Locked").gameObject);
		}
		Add<Image>(area.content, "LineEndCap");

		Button(canvas, "Back", "Back");
		Button(canvas, "Continue", "Continue");

		Transform menu = Inactive(Node(canvas, "Menu")).transform;
		Add<CanvasGroup>(menu, "Panel");
		foreach (string image in new[] { "BackgroundTexture", "Photo/Icon", "Photo/Frame/Image" })
			Add<Image>(menu, "Panel/" + image);
		Label(menu, "Panel/Name/Value");
		Label(menu, "Panel/Name/Note");
		foreach (string tab in new[] { "Cars", "Costumes" })
			Node(Button(menu, "Panel/Tabs/" + tab, tab).transform, "Selected");
		// The single Item tile, with no label, along with its Locked, Owned and Free labels and
		// the tier nodes.
		Transform tile = Button(menu, "Panel/Items/Item").transform;
		Add<Image>(tile, "Icon");
		foreach (string state in new[] { "Locked", "Owned", "Free" })
			Label(tile, state, state);
		foreach (string part in new[] { "Loading", "Tier/Normal", "Tier/Special", "Tier/Secret" })
			Node(tile, part);
		Button(menu, "Panel/Options/Play", "Play");
		Button(menu, "Panel/Options/Close", "Close");
		// The loading panel scales up from zero each time it is enabled.
		Grow(Add<CanvasGroup>(menu, "LoadingPanel").gameObject);

		Transform card = Inactive(Node(canvas, "UnlockPopup")).transform;
		Add<Image>(card, "Panel/Card/Stamp/Icon");
		Label(card, "Panel/Card/Name/Value");
		Label(card, "Panel/Card/Name/Note");
		Add<Image>(card, "Panel/Card/Photo/Frame/Image");
		Button(card, "Panel/Close", "Close");

		Transform prize = Inactive(Node(canvas, "MilestonePopup")).transform;
		Grow(Node(prize, "Panel"));
		foreach (string image in new[] { "Image", "Armor", "Shield", "LMG", "Missile" }) {
			Image frame = Add<Image>(prize, "Panel/Photo/Frame/" + image);
			frame.sprite = Resources.Load<Sprite>(Global.ResourceRoot + "/Map/Milestones/" + image);
			// Only the "Image" frame starts active. The Armor, Shield, LMG and Missile frames are
			// loaded but hidden.
			frame.gameObject.SetActive(image == "Image");
		}
		Label(prize, "Panel/Photo/Name");
		Button(prize, "Panel/Options/Equip", "Equip");
		Button(prize, "Panel/Options/Done", "Done");

		Transform logo = Add<Image>(canvas, "LoadingScreen").transform;
		Add<Image>(logo, "Logo");
		// The loading text fades to clear and loops from the moment it is enabled.
		TweenColor blink = Add<TweenColor>(Label(logo, "InfoText", Translation.Get("splash.loading")).gameObject);
		blink.to = Color.clear;
		blink.loop = blink.playOnEnable = true;
		return map;
	}

	/// <summary>A map node: plate, pin button with its completion label, unlock colour and, but for
	/// the last node, the road to the next one.</summary>
	static void Location(Transform content, string id, float row, bool first, bool last) {
		GameObject node = Node(content, id);
		// Each node sits row * Step up the content, for example row -1 gives y = -400.
		node.transform.localPosition = new Vector3(0, row * Step);
		Add<Image>(node);
		Add<TweenColor>(node).loop = true;
		Label(Button(node.transform, "Icon").transform, "Completion");
		// This TweenScale goes on the Icon button made just above and pulses it up to 1.2 times
		// its size.
		TweenScale pulse = Add<TweenScale>(node.transform, "Icon");
		pulse.to = Vector3.one * 1.2f;
		pulse.loop = true;
		Add<Image>(node.transform, "Color");
		Add<TweenColor>(node.transform, "Color");
		if (first)
			Label(node.transform, "TapHint", "Tap a place to see it");
		UIMapLocation location = Add<UIMapLocation>(node);
		location.themeMapLocation = id;
		// The locked and unlocked road colours are single-colour gradients from Colour.
		location.roadColorLocked = Colour(Color.gray);
		location.roadColorUnlocked = Colour(Color.white);
		if (last)
			return;
		// The road runs from the node to (133.3, 200) and ends at (0, 400), which is exactly one
		// Step up, where the next node stands.
		Vector3[] road = { Vector3.zero, new Vector3(Step / 3, Step / 2), new Vector3(0, Step) };
		foreach (string line in new[] { "Road", "Progression" })
			Add<LineRenderer>(node.transform, line).useWorldSpace = false;
		LineRenderer roadLine = node.transform.Find("Road").GetComponent<LineRenderer>();
		roadLine.positionCount = road.Length;
		roadLine.SetPositions(road);
		for (int i = 0; i < road.Length; i++)
			Node(node.transform, "Progression/Point" + i).transform.localPosition = road[i];
		Add<FilledPath2D>(node.transform, "Progression");
	}

	static Gradient Colour(Color c) {
		Gradient g = new Gradient();
		// A single colour key and a single alpha key of 1 make the gradient the same colour along
		// its whole length.
		g.SetKeys(new[] { new GradientColorKey(c, 0) }, new[] { new GradientAlphaKey(1, 0) });
		return g;
	}

	/// <summary>Pops the object up from nothing each time it is shown.</summary>
	static void Grow(GameObject go) {
		// Only the starting scale is set here, to zero.
		TweenScale t = Add<TweenScale>(go);
		t.from = Vector3.zero;
		t.playOnEnable = true;
	}

	public static RectTransform Size(GameObject go, float width, float height) {
		// The cast throws unless the object has a RectTransform, so callers must pass UI nodes.
		RectTransform rt = (RectTransform)go.transform;
		rt.sizeDelta = new Vector2(width, height);
		return rt;
	}
}
