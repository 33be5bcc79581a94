/*
 * Stores a run as two parallel lists, positions and rotations, with one pair per AddFrame call. It
 * also keeps the ids and seed needed to rebuild the run. SaveDataToMemory and LoadFromMemory turn
 * it into BinaryWriter's little-endian layout and back, and the two must keep their fields in the
 * same order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A recorded run: the vehicle pose of every fixed step plus what is needed to rebuild the run.
/// </summary>
public class BrakesReplay {
	/// <summary>
	/// Written first; LoadFromMemory returns null for data carrying any other number.
	/// </summary>
	const int VERSION = 1;

	public int vehicleID, driverID, costumeID, themeID, seed;
	public float distance;
	public bool WasDownloaded;
	public List<Vector3> positions = new List<Vector3>();
	public List<Quaternion> rotations = new List<Quaternion>();

	public void AddFrame(Transform t) {
		positions.Add(t.position);
		rotations.Add(t.rotation);
	}

	public byte[] SaveDataToMemory() {
		using (MemoryStream ms = new MemoryStream()) {
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(VERSION);
			w.Write(vehicleID);
			w.Write(driverID);
			w.Write(costumeID);
			w.Write(themeID);
			w.Write(seed);
			w.Write(distance);
			// The frame count comes before 28 bytes per frame, which is seven floats. A 1000-frame
			// run therefore takes 32 header bytes plus 28000.
			w.Write(positions.Count);
			for (int i = 0; i < positions.Count; i++) {
				Vector3 p = positions[i];
				Quaternion q = rotations[i];
				w.Write(p.x); w.Write(p.y); w.Write(p.z);
				w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
			}
			w.Flush();
			return ms.ToArray();
		}
	}

	/// <summary>Reads SaveDataToMemory's bytes (a downloaded replay); null when they are not a replay.</summary>
	public static BrakesReplay LoadFromMemory(byte[] data) {
		try {
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			if (r.ReadInt32() != VERSION)
				return null;
			BrakesReplay b = new BrakesReplay();
			// Marks replays rebuilt from bytes rather than recorded live.
			b.WasDownloaded = true;
			b.vehicleID = r.ReadInt32();
			b.driverID = r.ReadInt32();
			b.costumeID = r.ReadInt32();
			b.themeID = r.ReadInt32();
			b.seed = r.ReadInt32();
			b.distance = r.ReadSingle();
			// Reads exactly the count written. Truncated data throws EndOfStreamException, which
			// the catch below turns into null.
			for (int n = r.ReadInt32(); n > 0; n--) {
				b.positions.Add(new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
				b.rotations.Add(new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
			}
			return b;
		} catch (System.Exception) {
			return null;
		}
	}
}
