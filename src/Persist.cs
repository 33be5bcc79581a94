using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

public static class Persist {
	/// <summary>
	/// Writes to a temporary file first, so a failed write never leaves a partial file at path.
	/// </summary>
	public static void WriteAllBytes(string path, byte[] data) {
		string tmp = path + ".tmp";
		File.WriteAllBytes(tmp, data);
		File.Move(tmp, path, true);
	}

	public static byte[] ReadAllBytes(string path) {
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// Reads on a worker thread; the callback gets the bytes, or null on failure, on the main thread.
	/// </summary>
	public static YieldInstruction ReadAllBytesAsync(string path, Action<byte[]> cb) {
		return Global.instance.StartCoroutine(Read(path, cb));
	}

	static IEnumerator Read(string path, Action<byte[]> cb) {
		Task<byte[]> task = Task.Run(() => File.ReadAllBytes(path));
		while (!task.IsCompleted) {
			yield return null;
		}
		cb(task.IsCompletedSuccessfully ? task.Result : null);
	}
}
