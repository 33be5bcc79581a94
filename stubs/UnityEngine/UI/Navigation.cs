// Stand-in for the Unity engine: UI Navigation (explicit or automatic neighbours of a Selectable)
using System;

namespace UnityEngine.UI {
	[Serializable]
	public struct Navigation {
		/// <summary>
		/// Unity also has None, Horizontal and Vertical modes, and a wrapAround flag.
		/// </summary>
		public enum Mode { Automatic = 3, Explicit = 4 }

		Mode m_Mode;
		Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

		public Mode mode { get => m_Mode; set => m_Mode = value; }
		public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
		public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
		public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
		public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
		public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
	}
}
