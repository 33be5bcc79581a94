// Stand-in for the Unity engine: JsonUtility over System.Text.Json (serialized fields; Objects as resource paths)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	public static class JsonUtility {
		static readonly JsonDocumentOptions s_Opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			using var doc = JsonDocument.Parse(json, s_Opts);
			return Read(doc.RootElement, type, null);
		}

		/// <summary>A ScriptableObject from JSON text ("m_Script" may name a subclass of type); null if not possible.</summary>
		internal static ScriptableObject NewScriptableObject(string json, Type type) {
			try {
				using var doc = JsonDocument.Parse(json, s_Opts);
				return NewScriptableObject(doc.RootElement, type);
			} catch (JsonException) { return null; }
		}
		static ScriptableObject NewScriptableObject(JsonElement e, Type type) {
			if (e.ValueKind != JsonValueKind.Object) return null;
			if (e.TryGetProperty("m_Script", out var s) && s.ValueKind == JsonValueKind.String) {
				var t = Engine.FindType(s.GetString());
				if (t != null && type.IsAssignableFrom(t)) type = t;
			}
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Fill(e, so);
			so.Init();
			return so;
		}
		static void Fill(JsonElement e, object target) {
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Cloner.Fields(target.GetType()))
				if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
		}
		static object Read(JsonElement e, Type t, object existing) {
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
			if (t.IsPrimitive) {
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, System.Globalization.CultureInfo.InvariantCulture);
				return e.TryGetInt64(out var l) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
			}
			if (typeof(Object).IsAssignableFrom(t)) {
				if (e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), t);
				return NewScriptableObject(e, t);
			}
			if (t.IsArray) {
				var l = ReadList(e, t.GetElementType());
				var a = Array.CreateInstance(t.GetElementType(), l.Count);
				for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in ReadList(e, t.GetGenericArguments()[0])) l.Add(x);
				return l;
			}
			var obj = existing ?? Activator.CreateInstance(t, true);
			Fill(e, obj);
			return obj;
		}
		static List<object> ReadList(JsonElement e, Type el) {
			var l = new List<object>();
			if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) l.Add(Read(x, el, null));
			return l;
		}

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			using var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) WriteFields(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		static void WriteFields(Utf8JsonWriter w, object o) {
			w.WriteStartObject();
			foreach (var f in Cloner.Fields(o.GetType())) { w.WritePropertyName(f.Name); Write(w, f.GetValue(o), 0); }
			w.WriteEndObject();
		}
		static void Write(Utf8JsonWriter w, object v, int depth) {
			switch (v) {
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				// Unity's JsonUtility writes an object reference as an instance ID. This stub
				// writes the object's resource path as a string, or null when the object is
				// destroyed.
				case Object o: if (o) w.WriteStringValue(Resources.PathOf(o)); else w.WriteNullValue(); break;
				case IList l: w.WriteStartArray(); foreach (var x in l) Write(w, x, depth + 1); w.WriteEndArray(); break;
				default:
					if (v.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
					else if (depth < 10) WriteFields(w, v);
					else w.WriteNullValue();
					break;
			}
		}
	}
}
