// Stand-in for Unity packages that the game's scripts import (UnityEngine.Analytics, UnityEngine.Assertions) and
// for AssetBundle, which the game's loader names but never opens (it reads Resources). Not Unity's code.
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public Object LoadAsset(string name) { return Resources.Load(name); }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return Resources.LoadAll<T>(name); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Analytics: the game imports the namespace and sends nothing.</summary>
    public static class Analytics { }
}

namespace UnityEngine.Assertions
{
    /// <summary>Assertions: the game imports the namespace and asserts nothing.</summary>
    public static class Assert { }
}
