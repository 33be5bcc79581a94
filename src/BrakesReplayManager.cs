/*
 * Decides for each run whether to record, play a replay or race a ghost. ViewThisReplayNext and
 * ChallengeThisReplayNext queue a replay. StartRun reads the queue once, picks a mode and clears
 * the flags. FixedUpdate then either poses the player from currentReplay, or poses the ghost and
 * appends the player's pose to currentReplay. Frames count fixed steps from StartRun, so playback
 * follows the recording's timing only at the same fixed timestep.
 */
using System;
using UnityEngine;

/// <summary>
/// Records each run, plays a replay back on the player's vehicle, or races a ghost along one.
/// The statics carry the replay state across scene loads.
/// </summary>
public class BrakesReplayManager : MonoBehaviour {
	enum Mode { None, Recording, Challenging, Playing }

	/// <summary>
	/// Recording stops after 30000 frames; at a 0.02 s fixed step that is 600 s of driving.
	/// </summary>
	const int MAX_FRAMES = 30000;

	public static BrakesReplayManager instance;
	public static BrakesReplay currentReplay;
	public static BrakesReplay ghostReplay;
	public static bool bReplayNext;
	public static bool bChallengeNext;
	/// <summary>World seed of the run; WorldBuilder lays the road from it.</summary>
	public static int seed;

	static Mode mode;
	/// <summary>
	/// Set by NotifyOnGameEnd; it stops recording while FixedUpdate keeps posing the ghost and
	/// counting frames.
	/// </summary>
	static bool finished;
	static bool noRecordNext;
	static BrakesReplay nextGhost;

	/// <summary>
	/// When set, a run that is neither replay nor challenge keeps the previous seed instead of
	/// rolling a new one, so the same road is laid again.
	/// </summary>
	[NonSerialized] public bool revived;

	Vehicle ghost;
	int frame;

	void Awake() {
		instance = this;
	}

	public static bool RecordingReplay() {
		return mode == Mode.Recording;
	}

	public static bool ChallengingReplay() {
		return mode == Mode.Challenging;
	}

	public static bool PlayingReplay() {
		return mode == Mode.Playing;
	}

	public static void ViewThisReplayNext(BrakesReplay r) {
		currentReplay = r;
		bReplayNext = true;
		bChallengeNext = false;
	}

	public static void ChallengeThisReplayNext(BrakesReplay r) {
		nextGhost = r;
		bChallengeNext = true;
		bReplayNext = false;
	}

	public static void DisableRecordingNextRun() {
		noRecordNext = true;
	}

	/// <summary>Theme of the replay queued for the next run, or -1.</summary>
	public static int GetThemeForGhost() {
		if (bReplayNext && currentReplay != null)
			return currentReplay.themeID;
		if (bChallengeNext && nextGhost != null)
			return nextGhost.themeID;
		return -1;
	}

	/// <summary>Ends the recording of this run; the mode stays readable until the next run.</summary>
	public static void NotifyOnGameEnd() {
		finished = true;
	}

	public static void StartRun() {
		finished = false;
		// StartRun needs instance, so this manager's Awake must have run first.
		instance.frame = 0;
		Vehicle player = GameManager.instance.playerVehicle;
		if (bReplayNext && currentReplay != null) {
			mode = Mode.Playing;
			seed = currentReplay.seed;
			player.bGhost = true;
			player.rBody.isKinematic = true;
			Dress(player, currentReplay);
		} else {
			// A queued ghost takes priority over the record flag, so a challenge always records
			// the player, even after DisableRecordingNextRun.
			mode = bChallengeNext && nextGhost != null ? Mode.Challenging : noRecordNext ? Mode.None : Mode.Recording;
			if (mode == Mode.Challenging) {
				ghostReplay = nextGhost;
				seed = ghostReplay.seed;
				instance.SpawnGhost();
			} else if (!instance.revived) {
				seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			}
			// Mode.None leaves currentReplay untouched, so the previous run's replay stays
			// available.
			if (mode != Mode.None) {
				int driver = GameData.GetDriver();
				currentReplay = new BrakesReplay {
					vehicleID = player.vehicleInfo.index, driverID = driver, costumeID = GameData.GetCostume(driver),
					themeID = ThemeInfo.currentIndex, seed = seed
				};
			}
		}
		// Clears the one-shot flags so each request affects only this run. nextGhost stays set but
		// is used only if bChallengeNext is raised again.
		bReplayNext = bChallengeNext = noRecordNext = false;
	}

	void SpawnGhost() {
		GameObject g = GameManager.instance.CreateGhost(VehicleInfoSet.instance.data[ghostReplay.vehicleID].LoadPrefab());
		ghost = g.GetComponent<Vehicle>();
		ghost.bGhost = true;
		ghost.rBody.isKinematic = true;
		ghost.SetDriverIndex(ghostReplay.driverID);
		Dress(ghost, ghostReplay);
	}

	static void Dress(Vehicle v, BrakesReplay r) {
		Costume c = v.myDriver.GetComponentInChildren<Costume>(true);
		if (c != null)
			c.SetCostume(r.costumeID);
	}

	static bool Pose(Vehicle v, BrakesReplay r, int i) {
		// Past the last frame nothing moves and false is returned.
		if (i >= r.positions.Count)
			return false;
		v.MoveVehicle(r.positions[i], r.rotations[i]);
		return true;
	}

	void FixedUpdate() {
		if (!GameManager.gameStarted || GameManager.instance == null)
			return;
		Vehicle player = GameManager.instance.playerVehicle;
		if (mode == Mode.Playing) {
			Vector3 from = player.transform.position;
			// When frames run out the player is crashed once; the crashed check then stops any
			// further posing.
			if (!player.crashed && !Pose(player, currentReplay, frame))
				player.Crash("Replay");
			// Distance grows by the straight-line move of each posed step, e.g. steps 1 m and 1.5
			// m long add 2.5 m.
			GameData.travelledDistance += Vector3.Distance(from, player.transform.position);
		} else {
			if (ghost != null)
				Pose(ghost, ghostReplay, frame);
			// Distance is overwritten on every recorded frame, so it ends at the value of the last
			// frame kept.
			if (mode != Mode.None && !finished && !player.crashed && frame < MAX_FRAMES) {
				currentReplay.AddFrame(player.transform);
				currentReplay.distance = GameData.travelledDistance;
			}
		}
		// The counter advances even when nothing is recorded, so the ghost keeps time with fixed
		// steps.
		frame++;
	}
}
