// Stand-in for the Unity engine: TextAnchor
namespace UnityEngine {
	public enum TextAnchor { UpperLeft }
}
