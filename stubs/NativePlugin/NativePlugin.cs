// Stand-in for the game's native Android bridges (NativePlugin): the hosted-content downloader and the
// storage-permission bridge. The content ships with the game, so nothing is ever downloading; the events the
// game raises reach the callbacks it registered. The permission bridge grants what is asked and remembers the
// grant in a file under Application.persistentDataPath, as the device would.
using System;
using System.Collections.Generic;
using System.IO;

namespace NativePlugin
{
    public static class HostingDownloader
    {
        static Action<string, float, int> s_OnDownloaded;
        static Action s_OnPurchased;
        static readonly Dictionary<string, float> s_Versions = new Dictionary<string, float>();

        public static bool IsDownloadingContents { get { return false; } }
        public static float GetDownloadProgress() { return 1f; }

        public static void SetOnFinishedDownloadingCallback(Action<string, float, int> callback) { s_OnDownloaded = callback; }
        public static void SetOnFinishedPurchasedCallback(Action callback) { s_OnPurchased = callback; }

        public static void SetupNative(string[] productIDs, float[] versions)
        {
            s_Versions.Clear();
            for (int i = 0; i < productIDs.Length && i < versions.Length; i++) s_Versions[productIDs[i]] = versions[i];
        }

        public static void OnFinishedDownloadingEvent(string productID, float version, int remaining)
        {
            s_Versions[productID] = version;
            if (s_OnDownloaded != null) s_OnDownloaded(productID, version, remaining);
        }

        public static void OnFinishedPurchasedEvent()
        {
            if (s_OnPurchased != null) s_OnPurchased();
        }
    }

    public static class AndroidPermissionBridge
    {
        public static class Permission
        {
            public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
        }

        static string GrantFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "permissions.txt"); } }

        /// <summary>Permissions are asked at run time, as on Android 6 and later.</summary>
        public static bool IsMarshmallow() { return true; }

        public static bool HasPermission(string permission)
        {
            return File.Exists(GrantFile) && Array.IndexOf(File.ReadAllLines(GrantFile), permission) >= 0;
        }

        public static void RequestPermission(string permission, Action onGranted, Action onDenied)
        {
            if (!HasPermission(permission)) File.AppendAllLines(GrantFile, new[] { permission });
            if (onGranted != null) onGranted();
        }
    }
}
