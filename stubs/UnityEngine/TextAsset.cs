// Stand-in for the Unity engine: TextAsset
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		byte[] m_Bytes = new byte[0];
		public TextAsset() { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
	}
}
