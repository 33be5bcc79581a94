// Stand-in for the Unity engine: ParticleSystem (play state and module settings; emits nothing)
using System;

namespace UnityEngine {
	public sealed class ParticleSystem : Component {
		[Serializable]
		public struct MinMaxCurve {
			float m_ConstantMax;
			public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
		}

		[Serializable]
		public struct MinMaxGradient {
			Color m_Color;
			public MinMaxGradient(Color color) { m_Color = color; }
			public Color color { get => m_Color; set => m_Color = value; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct MainModule {
			readonly ParticleSystem s;
			internal MainModule(ParticleSystem s) { this.s = s; }
			public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
		}

		public struct VelocityOverLifetimeModule {
			readonly ParticleSystem s;
			internal VelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
			public bool enabled { get => s.m_VelocityEnabled; set => s.m_VelocityEnabled = value; }
			public MinMaxCurve x { get => s.m_VelocityX; set => s.m_VelocityX = value; }
			public MinMaxCurve y { get => s.m_VelocityY; set => s.m_VelocityY = value; }
			public MinMaxCurve z { get => s.m_VelocityZ; set => s.m_VelocityZ = value; }
		}

		bool m_PlayOnAwake = true, m_VelocityEnabled;
		MinMaxCurve m_VelocityX, m_VelocityY, m_VelocityZ;
		MinMaxGradient m_StartColor = Color.white;
		[NonSerialized] bool playing;

		public MainModule main => new MainModule(this);
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
		/// <summary>
		/// Stays true until the system is disabled, since nothing is simulated; in Unity a
		/// non-looping system stops once its duration ends and its particles die.
		/// </summary>
		public bool isPlaying => playing;

		ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

		public void Play(bool withChildren = true) {
			foreach (ParticleSystem p in Systems(withChildren)) {
				if (!p.gameObject.activeInHierarchy) continue;
				p.playing = true;
			}
		}
		/// <summary>No particles are simulated, so there are none to remove.</summary>
		public void Clear() { }

		protected internal override void EngineEnable(bool on) {
			if (!on) playing = false;
			else if (m_PlayOnAwake) Play(false);
		}
	}
}
