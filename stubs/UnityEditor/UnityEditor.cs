// Stand-in for the Unity editor's API (UnityEditor): GizmoUtility.cs imports the namespace and uses nothing
// from it, so it holds no members.
namespace UnityEditor
{
    public static class EditorApplication { }
}
