// Stand-in for the Unity engine: Texture base (size and sampling state)
namespace UnityEngine {
	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		protected internal Texture() { }
	}
}
