/*
 * Gives code in the global namespace a Debug class that name lookup finds ahead of
 * UnityEngine.Debug imported by a using directive. Every method has an empty body, so even calls
 * that are kept have no effect. Object in the context parameters resolves to UnityEngine.Object,
 * because System is not imported.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// This revision of Debug trims out the UnityEngine.Debug
/// functionality for releases and strips it out with the ConditionalAttribute.
/// </summary>
public class Debug
{
	
	/// <summary>
	/// The two Conditional attributes combine with OR, so calls stay only when DEVELOPMENT_BUILD or
	/// UNITY_EDITOR is defined. Otherwise each call is removed together with its argument
	/// expressions.
	/// </summary>
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Log(object message)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Log(object message, Object context)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogFormat(string format, params object[] args)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message, Object context)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogWarningFormat(string format, params object[] args)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogError(object message)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogError(object message, Object context)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogErrorFormat(string message, params object[] args)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void LogException(System.Exception e)
	{
	}
	
	/// <summary>
	/// When the call is removed, the condition is never evaluated, so any side effect inside it is
	/// lost.
	/// </summary>
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition, object message)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition, string message, Object context)
	{
	}

	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void AssertFormat(bool condition, string format, params object[] args)
	{
	}	

	/// <summary>
	/// The DrawLine and DrawRay overloads follow the same pattern, so the vectors and colours
	/// passed to them are not even computed in stripped builds.
	/// </summary>
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
	{
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
	{
	}
	
}
