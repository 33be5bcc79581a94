// Stand-in for the Unity engine: LayoutRebuilder
namespace UnityEngine.UI {
	public class LayoutRebuilder {
		/// <summary>Arranges the children of every active layout group at and under layoutRoot.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
			foreach (LayoutGroup g in layoutRoot.GetComponentsInChildren<LayoutGroup>())
				if (g.isActiveAndEnabled) g.Arrange();
		}
	}
}
