// Stand-in for the Android binding of android.os.Bundle: reads a Bundle object of the Java bridge emulation.
using UnityEngine;

namespace android.os {
	public class Bundle {
		readonly AndroidJavaObject java;

		public Bundle(AndroidJavaObject java) {
			this.java = java;
		}

		public bool containsKey(string key) {
			return java != null && java.Call<bool>("containsKey", key);
		}

		public float getFloat(string key) {
			return java == null ? 0f : java.Call<float>("getFloat", key);
		}
	}
}
