// Stand-in for the Unity engine: ParticleSystem (play state and module settings; emits nothing)
using System;

namespace UnityEngine {
	public sealed class ParticleSystem : Component {
		[Serializable]
		public struct MinMaxCurve {
			float m_ConstantMin, m_ConstantMax;
			public MinMaxCurve(float constant) { m_ConstantMin = 0; m_ConstantMax = constant; }
			public MinMaxCurve(float min, float max) { m_ConstantMin = min; m_ConstantMax = max; }
			public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
			public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
			public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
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
			public float duration { get => s.m_Duration; set => s.m_Duration = value; }
			public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
			public MinMaxCurve startLifetime { get => s.m_StartLifetime; set => s.m_StartLifetime = value; }
			public MinMaxCurve startSize { get => s.m_StartSize; set => s.m_StartSize = value; }
			public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
		}

		public struct EmissionModule {
			readonly ParticleSystem s;
			internal EmissionModule(ParticleSystem s) { this.s = s; }
			public bool enabled { get => s.m_EmissionEnabled; set => s.m_EmissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => s.m_RateOverTime; set => s.m_RateOverTime = value; }
		}

		public struct VelocityOverLifetimeModule {
			readonly ParticleSystem s;
			internal VelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
			public bool enabled { get => s.m_VelocityEnabled; set => s.m_VelocityEnabled = value; }
			public MinMaxCurve x { get => s.m_VelocityX; set => s.m_VelocityX = value; }
			public MinMaxCurve y { get => s.m_VelocityY; set => s.m_VelocityY = value; }
			public MinMaxCurve z { get => s.m_VelocityZ; set => s.m_VelocityZ = value; }
		}

		float m_Duration = 5;
		bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true, m_VelocityEnabled;
		MinMaxCurve m_StartLifetime = 5, m_StartSize = 1, m_RateOverTime = 10, m_VelocityX, m_VelocityY, m_VelocityZ;
		MinMaxGradient m_StartColor = Color.white;
		[NonSerialized] bool playing, paused;
		[NonSerialized] float time;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
		public bool isPlaying => playing && !paused;

		ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

		public void Play(bool withChildren = true) {
			foreach (ParticleSystem p in Systems(withChildren)) {
				if (!p.gameObject.activeInHierarchy) continue;
				if (!p.playing) p.time = 0;
				p.playing = true;
				p.paused = false;
			}
		}
		public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = p.paused = false; }
		public void Pause(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.paused = p.playing; }
		/// <summary>No particles are simulated, so there are none to remove.</summary>
		public void Clear(bool withChildren = true) { }

		protected internal override void EngineEnable(bool on) {
			if (!on) playing = paused = false;
			else if (m_PlayOnAwake) Play(false);
		}

		protected internal override void EngineUpdate() {
			if (!isPlaying) return;
			time += Time.deltaTime;
			if (!m_Loop && time >= m_Duration + m_StartLifetime.constantMax) playing = false;
		}
	}
}
