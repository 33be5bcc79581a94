/*
 * Runs Start.dll under dotnet against a given data folder, types the commands on standard input,
 * and captures both output streams.
 */
using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the start program in its own process with typed commands, as a user would.</summary>
public sealed class StartRun
{
	public string output;
	public string errors;

	/// <summary>A fresh data folder for the save.</summary>
	public static string NewDataFolder() {
		// Each call gets its own folder, named by a new Guid in "N" form, which is 32 hex digits
		// with no dashes.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static StartRun Run(string data, params string[] commands) {
		string start = Path.Combine(AppContext.BaseDirectory, "Start.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		info.ArgumentList.Add(start);
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(data);
		using (Process p = Process.Start(info)) {
			// Both streams are read before any input is written, so a program that fills its
			// output pipe cannot stall.
			var err = p.StandardError.ReadToEndAsync();
			var outp = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(string.Join("\n", commands) + "\n");
			// Closing input marks the end of the commands.
			p.StandardInput.Close();
			// Waits up to 120000 ms, which is two minutes, then kills the process.
			if (!p.WaitForExit(120000))
				p.Kill();
			return new StartRun { output = outp.Result, errors = err.Result };
		}
	}
}
