// Stand-in for the Unity engine: ParticleSystemRenderer
namespace UnityEngine {
	public sealed class ParticleSystemRenderer : Renderer { }
}
