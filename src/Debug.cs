/*
 * In the global namespace this class hides UnityEngine.Debug, so a plain Debug.Log call binds
 * here. Every logging and drawing method has an empty body and is marked Conditional. The compiler
 * therefore drops each call, including the evaluation of its arguments, unless DEFINE_RELEASE is
 * defined where the call is made. Even when it is defined, the calls do nothing.
 */
using System.Diagnostics;

public static class Debug
{
    /// <summary>
    /// Forwards to Unity's own flag and is not affected by the Conditional stripping.
    /// </summary>
    public static bool isDebugBuild
    {
      get
	  {
		  return UnityEngine.Debug.isDebugBuild;
	  }
    }

	/// <summary>
	/// Conditional requires a void return, and all of these methods meet that. This means the
	/// string concatenation in a message such as "[DATUtility] NotFound : " + path is never
	/// evaluated when the symbol is absent.
	/// </summary>
	[Conditional("DEFINE_RELEASE")]
    public static void Break()
    {
    }
	
	[Conditional("DEFINE_RELEASE")]
    public static void ClearDeveloperConsole()
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DebugBreak()
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color, float duration)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color, float duration, bool depthTest)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color, float duration)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color, float duration, bool depthTest)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void Log(object message)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void Log(object message, UnityEngine.Object context)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogError(object message)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogError(object message, UnityEngine.Object context)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogException(System.Exception exception)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogException(System.Exception exception, UnityEngine.Object context)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogWarning(object message)
    {
    }

	[Conditional("DEFINE_RELEASE")]
    public static void LogWarning(object message, UnityEngine.Object context)
    {
    }
}
