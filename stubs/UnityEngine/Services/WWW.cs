// Stand-in for the Unity engine: WWW (URL escaping only)
namespace UnityEngine {
	public class WWW {
		public static string EscapeURL(string s) { return System.Uri.EscapeDataString(s); }
	}
}
