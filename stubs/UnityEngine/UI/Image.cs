// Stand-in for the Unity engine: UI Image
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		float m_FillAmount = 1;
		Sprite m_OverrideSprite;

		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set => m_OverrideSprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool preserveAspect { get; set; }
	}
}
