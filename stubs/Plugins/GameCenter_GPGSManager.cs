// Stand-in for the Play Games / Game Center sign-in plugin: no account service, the player stays signed out.
using System;

public static class GameCenter_GPGSManager {
	public static bool UserSignedIn { get { return false; } }
	public static bool UserSignInComplete { get { return true; } }

	public static event Action<bool> SignedInEvent;

	public static void SignIn() {
		Console.Error.WriteLine("[GameCenter_GPGSManager] SignIn: no account service, still signed out");
		SignedInEvent?.Invoke(false);
	}
}
