// The host's typed commands: taps, touches, gamepad keys and axes, physics hits, deep links,
// app pause, waiting and printing the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
	/// <summary>Runs one command line; false once the program should end.</summary>
	public static bool Run(string line, TextWriter output) {
		// The line is split only at the first space, so the argument keeps its inner spaces, e.g.
		// "touch 10 20" gives command touch and argument "10 20".
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
		case "tap":
			Button button = Find(arg)?.GetComponent<Button>();
			// Only a button that is active, enabled and interactable is pressed; otherwise the
			// reason is printed, and the engine step below still runs.
			if (button == null || !button.isActiveAndEnabled || !button.IsInteractable())
				output.WriteLine("no active, interactable button at " + arg);
			else
				button.Press();
			break;
		case "touch":
			string[] xy = arg.Split(' ');
			EngineHost.SetTouch(new Vector2(Number(xy[0]), Number(xy[1])));
			// A second touch needs four numbers; with two or three, the second touch is cleared
			// with null.
			EngineHost.SetSecondTouch(xy.Length > 3 ? new Vector2(Number(xy[2]), Number(xy[3])) : null);
			break;
		case "release":
			EngineHost.ReleaseTouch();
			break;
		case "key":
			EngineHost.PressButton(arg);
			break;
		case "axis":
			string[] axis = arg.Split(' ');
			EngineHost.SetAxis(axis[0], Number(axis[1]));
			break;
		case "crash":
			Crash(output);
			break;
		case "link":
			android.app.Activity.OpenWithLink(arg);
			// The app is paused and resumed after the link is opened, so the resume handlers run
			// with the link already set.
			EngineHost.SetApplicationPaused(true);
			EngineHost.SetApplicationPaused(false);
			break;
		case "background":
			EngineHost.SetApplicationPaused(true);
			break;
		case "foreground":
			EngineHost.SetApplicationPaused(false);
			break;
		case "wait":
			// wait runs the engine for the given amount and returns before the single Step below.
			EngineHost.Run(Number(arg));
			return true;
		case "screen":
			if (arg.Length > 0) {
				string[] size = arg.Split(' ');
				// With a size, the resolution changes and one step runs; without one, the screen
				// is printed and no step runs.
				Screen.SetResolution((int)Number(size[0]), (int)Number(size[1]), true);
				break;
			}
			Print(output);
			return true;
		case "quit":
			EngineHost.Quit();
			// quit is the only command that returns false.
			return false;
		default:
			output.WriteLine("unknown command: " + words[0]);
			return true;
		}
		// Each command that reaches this line is followed by one engine step, so its effect
		// appears in the next print.
		EngineHost.Step();
		return true;
	}

	static float Number(string s) {
		// The invariant culture makes "0.5" parse the same way in any locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>The player's vehicle hits the nearest obstacle further down the road (along its sections), as the physics would report it.</summary>
	static void Crash(TextWriter output) {
		Vehicle vehicle = GameManager.instance != null ? GameManager.instance.playerVehicle : null;
		if (vehicle == null) {
			output.WriteLine("no vehicle to crash");
			return;
		}
		Collider nearest = null;
		float nearestAhead = float.MaxValue;
		// Only enabled BoxColliders inside a WorldSection count. The distance ahead runs along
		// that section's forward, e.g. a box 5 units past the vehicle down the road gives 5; boxes
		// behind or level give 0 or less and are skipped.
		foreach (BoxCollider c in UnityEngine.Object.FindObjectsOfType<BoxCollider>()) {
			WorldSection section = c.GetComponentInParent<WorldSection>();
			if (section == null)
				continue;
			float ahead = Vector3.Dot(c.transform.position - vehicle.transform.position, section.transform.forward);
			if (c.enabled && ahead > 0f && ahead < nearestAhead) {
				nearest = c;
				nearestAhead = ahead;
			}
		}
		// The hit is passed to EngineHost as a collision with the vehicle's object; the vehicle is
		// not moved.
		if (nearest == null)
			output.WriteLine("no obstacle ahead");
		else
			EngineHost.ReportCollision(vehicle.gameObject, nearest);
	}

	/// <summary>The active object at a path from a scene root, as Transform.Find takes it.</summary>
	public static GameObject Find(string path) {
		string[] parts = path.Split('/', 2);
		// When several roots share the first name, the first one with an active object at the rest
		// of the path is returned.
		foreach (Transform root in Roots())
			if (root.name == parts[0]) {
				Transform t = parts.Length > 1 ? root.Find(parts[1]) : root;
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
		return null;
	}

	static List<Transform> Roots() {
		List<Transform> roots = new List<Transform>();
		// Roots are found by scanning every Transform for one without a parent.
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null)
				roots.Add(t);
		return roots;
	}

	/// <summary>The scene, the HUD screen, and each active Text (path and text) or interactable Button.</summary>
	public static void Print(TextWriter output) {
		output.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex);
		if (HUDManager.instance != null)
			output.WriteLine("hud " + HUDManager.instance.GetCurrentScreen());
		foreach (Transform root in Roots())
			Print(root, root.name, output);
	}

	static void Print(Transform t, string path, TextWriter output) {
		// An inactive object hides its whole subtree, so nothing under it is printed.
		if (!t.gameObject.activeInHierarchy)
			return;
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			output.WriteLine(path + ": " + text.text.Replace("\n", " "));
		Button button = t.GetComponent<Button>();
		if (button != null && button.isActiveAndEnabled && button.IsInteractable())
			output.WriteLine(path + " [button]");
		foreach (Transform child in t)
			Print(child, path + "/" + child.name, output);
	}
}
