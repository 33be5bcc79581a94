// Stand-in for the Unity engine: Instantiate (deep copy of hierarchies and serialized fields)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Cloner {
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>(), plain = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if (src == null) {
				Object copy;
				if (original is ScriptableObject) {
					copy = (Object)Activator.CreateInstance(original.GetType(), true);
					CopyFields(original, copy, map);
					((ScriptableObject)copy).Init();
				} else copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root;
			Engine.suspend++;
			try {
				root = CopyTree(src, map);
				root.name = src.name + "(Clone)";
				foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
				Transform t = root.m_Transform, st = src.m_Transform;
				if (st.m_Parent != null && (parent == null || worldSpace)) { t.position = st.position; t.rotation = st.rotation; t.localScale = st.lossyScale; }
				if (parent != null) t.SetParent(parent, worldSpace);
				if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
			} finally { Engine.suspend--; }
			Engine.Refresh(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, src.m_Transform is RectTransform) { layer = src.layer, tag = src.tag };
			go.m_Active = src.m_Active;
			go.m_Transform.CopyFrom(src.m_Transform);
			map[src] = go; map[src.m_Transform] = go.m_Transform;
			foreach (var c in src.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				go.Attach(n);
				map[c] = n;
			}
			foreach (var ch in src.m_Transform.m_Children) {
				var cc = CopyTree(ch.m_GameObject, map);
				Engine.roots.Remove(cc);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		internal static List<FieldInfo> Fields(Type type) {
			if (fieldCache.TryGetValue(type, out var l)) return l;
			l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serializable(f.FieldType)))
						l.Add(f);
			return fieldCache[type] = l;
		}
		/// <summary>Unity's serializable field types: primitives, enums, strings, Objects, engine/[Serializable] types, arrays and List of those.</summary>
		internal static bool Serializable(Type t) {
			if (serializable.TryGetValue(t, out var r)) return r;
			serializable[t] = false;
			if (typeof(Delegate).IsAssignableFrom(t)) r = false;
			else if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) r = true;
			else if (t.IsArray) r = t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) r = Serializable(t.GetGenericArguments()[0]);
			else r = !t.IsAbstract && !t.IsGenericType && (t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false));
			return serializable[t] = r;
		}
		static bool Plain(Type t) {
			if (plain.TryGetValue(t, out var r)) return r;
			plain[t] = true;
			r = t.IsPrimitive || t.IsEnum || t.IsValueType && Fields(t).TrueForAll(f => Plain(f.FieldType));
			return plain[t] = r;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0) {
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Clone(f.GetValue(src), map, depth));
		}
		static object Clone(object v, Dictionary<Object, Object> map, int depth) {
			// A null field stays null, whereas Unity fills a null field of a serializable class
			// type with a new instance in the copy.
			if (v == null || v is string || v is Delegate) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// Past ten nested levels the object itself is shared with the clone, unlike Unity,
			// whose copies never share plain serialized objects.
			if (Plain(t) || depth > 10) return v;
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (v is IList list && t.IsGenericType) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in list) nl.Add(Clone(e, map, depth + 1));
				return nl;
			}
			if (v is IDictionary dict && t.IsGenericType) {
				var nd = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) nd[e.Key] = Clone(e.Value, map, depth + 1);
				return nd;
			}
			// The copy keeps the value's runtime type, so a subclass in a base-typed field
			// survives; Unity's default serialization keeps only the declared type.
			var copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo ci ? ci.Invoke(null) : memberwise.Invoke(v, null);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
