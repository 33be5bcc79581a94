// Stand-in for Unity's Android Java bridge: a tiny in-process emulation of the Java objects the game uses (activity, intent, bundle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// One emulation serves every class name: the method name alone picks the behaviour, and only
	/// Intent keeps constructor arguments.
	/// </summary>
	public class AndroidJavaObject : IDisposable {
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		readonly Dictionary<string, object> extras = new Dictionary<string, object>();
		readonly List<string> categories = new List<string>();

		/// <summary>An "android.content.Intent" takes (action) or (action, data uri).</summary>
		public AndroidJavaObject(string className, params object[] args) {
			if (className == "android.content.Intent") {
				for (int i = 0; i < args.Length && i < 2; i++) {
					fields[i == 0 ? "action" : "data"] = args[i];
				}
			}
		}

		public void Call(string methodName, params object[] args) {
			Invoke(methodName, args);
		}

		/// <summary>Unknown methods do nothing and return default.</summary>
		public T Call<T>(string methodName, params object[] args) {
			// Unity throws for a missing Java method; here an unknown name or a mismatched type
			// gives default.
			return Invoke(methodName, args) is T t ? t : default;
		}

		/// <summary>Nothing to release: the Java side lives in this process.</summary>
		public void Dispose() {
		}

		object Invoke(string method, object[] args) {
			string key = args.Length > 0 ? args[0] as string : null;
			object value;
			switch (method) {
			case "getDataString": return fields.TryGetValue("data", out value) ? value : null;
			case "setAction": case "setType": case "setFlags":
				fields[method.Substring(3).ToLowerInvariant()] = args[0];
				return this;
			case "addCategory": categories.Add(key); return this;
			case "putExtra": extras[key] = args[1]; return this;
			case "getExtras":
				if (extras.Count == 0) {
					return null;
				}
				var bundle = new AndroidJavaObject("android.os.Bundle");
				foreach (var kv in extras) {
					bundle.extras[kv.Key] = kv.Value;
				}
				return bundle;
			case "containsKey": return extras.ContainsKey(key);
			case "getFloat": return extras.TryGetValue(key, out value) && value is float ? value : 0f;
			case "getIntent":
				if (!fields.TryGetValue("intent", out value)) {
					value = fields["intent"] = new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN");
				}
				return value;
			case "setIntent": fields["intent"] = args[0]; return null;
			case "startActivity": Console.Error.WriteLine("[Android] startActivity " + args[0]); return null;
			}
			return null;
		}

		public override string ToString() {
			var parts = new List<string>();
			foreach (string f in new[] { "action", "data", "type" }) {
				if (fields.TryGetValue(f, out object v)) {
					parts.Add(Convert.ToString(v));
				}
			}
			parts.AddRange(categories);
			parts.AddRange(extras.Select(kv => kv.Key + "=" + kv.Value));
			return string.Join(" ", parts);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		static AndroidJavaObject currentActivity;
		readonly string className;

		public AndroidJavaClass(string className) : base(className) {
			this.className = className;
		}

		/// <summary>Only com.unity3d.player.UnityPlayer.currentActivity is known.</summary>
		public T GetStatic<T>(string fieldName) {
			// Unity reads any static field; here anything else gives default.
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") {
				currentActivity = currentActivity ?? new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
				return currentActivity is T t ? t : default;
			}
			return default;
		}
	}
}
