/*
 * Loads sprites from asset bundles in a coroutine, spread over several frames, and gathers them
 * into one list. It then builds a name-to-position index so that static lookups can fetch a sprite
 * by name. Loading starts from Start once when the serialized flag is set, or through StartLoad,
 * and IsEndLoad and LoadRate report progress. Before the index is built, lookups find no key, log
 * an error and return nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ResourceManager : Singleton<ResourceManager> {
    private bool _IsEndLoad = false;
    public static bool IsEndLoad {
        get { return Ins._IsEndLoad; }
    }
    
    private float _LoadRate = 0;
    public static float LoadRate {
        get { return Ins._LoadRate; }
    }
    
    public static void StartLoad ()
    {
        Ins.StartCoroutine(Ins.LoadSprite());
    }

    /// <summary>
    /// Sprites in load order; the values in DataIndex are positions in this list, so the two must
    /// change together.
    /// </summary>
    List<Sprite> _LoadedData = new List<Sprite>();

    public Dictionary<string, int> DataIndex = new Dictionary<string, int>();

    [SerializeField] private bool IsCallLoadAtStart = true;

    // ======================================================================================
    public static Sprite GetSprite (string name)
    {
        // Both failure branches log the same message, so callers cannot tell a bad name from a
        // sprite that is not loaded.
        if (!name.HasValue())
        {
            Debug.LogError("not found sprite ["+name+"]");
            return null;
        }

        if (!Ins.DataIndex.ContainsKey(name))
        {
            Debug.LogError("not found sprite ["+name+"]");
            return null;
        }

        return Ins._LoadedData[Ins.DataIndex[name]];
    }

    /// <summary>
    /// Uses the same lookup as GetSprite; on failure the image keeps whatever sprite it already
    /// had.
    /// </summary>
    public static void SetSprite (ref Image image, string name)
    {
        if (!name.HasValue())
        {
            Debug.LogError("not found sprite ["+name+"]");
            return;
        }

        if (!Ins.DataIndex.ContainsKey(name))
        {
            Debug.LogError("not found sprite ["+name+"]");
            return;
        }

        image.sprite = Ins._LoadedData[Ins.DataIndex[name]];
    }

    private void Awake ()
    {
        DestroyIfHaveInstance();
    }

    private void Start ()
    {
        if (!IsCallLoadAtStart) return;
        // Clearing the flag stops this path from starting a second load.
        IsCallLoadAtStart = false;
        StartCoroutine(LoadSprite());
    }

    private IEnumerator LoadSprite ()
    {
        _LoadRate = 0.0f;
        _IsEndLoad = false;

        // DataIndex is not replaced here but only in CreateIndex, after every sprite has been
        // added.
        _LoadedData = new List<Sprite>();

        yield return null;

        AB.AssetMediator.ResourceList res = AB.AssetMediator.GetResourceList();
        List<string> list = res.TexList;

        int length = list.Count;
        float lengthFloat = length;

        float time = Time.realtimeSinceStartup;
        // Frame budget of about 33 ms; the loop yields only after the time since the last yield
        // goes past it.
        float oneframe = 1.0f / 30.0f;

        for (int i = 0; i < length; i++)
        {
            string name = list[i];

            // Names containing "_BM_" are skipped and never loaded.
            if (name.Contains("_BM_")) continue;

            // The first matching tag wins, so order matters: "T_bg_title" contains both "bg" and
            // "T_" and becomes "Textures/Images/BG/T_bg_title".
            if (name.Contains("bg"))
            {
                name = "Textures/Images/BG/" + name;
            }
            else if (name.Contains("cutin"))
            {
                name = "Textures/Images/CutIn/" + name;
            }
            else if (name.Contains("T_UIIcon"))
            {
                name = "Textures/Images/Icon/" + name;
            }
            else if (name.Contains("ses"))
            {
                name = "Textures/Images/Photo/" + name;
            }
            else if (name.Contains("kqs"))
            {
                name = "Textures/Images/Still/" + name;
            }
            else if (name.Contains("tmp"))
            {
                name = "Textures/Images/Message/" + name;
            }
            else if (name.Contains("T_"))
            {
                name = "Textures/UI/" + name;
            }
            else
            {
                // The unmatched name is still passed to the loader as it is.
                Debug.Log(StringExtensions.Red("[Error]") + name + " sprite is not fount. [not contains name tag]");
            }

            var obj = AB.AssetBundleManager.LoadAllAsset<Sprite>(name);
            _LoadedData.AddRange(obj);

            // Progress is i / length, so with 4 entries the highest value inside the loop is 0.75;
            // it becomes 1 only after indexing.
            _LoadRate = i / lengthFloat;

            if (Time.realtimeSinceStartup - time > oneframe)
            {
                time = Time.realtimeSinceStartup;
                yield return null;
            }
        }

        CreateIndex();

        yield return null;

        _IsEndLoad = true;
        _LoadRate = 1.0f;

        yield return null;
    }

    private void CreateIndex ()
    {
        DataIndex = new Dictionary<string, int>();

        for (int a = 0; a < _LoadedData.Count; a++)
        {
            // With duplicate sprite names, the first one keeps the index and each later one is
            // only logged.
            if (DataIndex.ContainsKey(_LoadedData[a].name))
            {
                Debug.Log(_LoadedData[a].name);
                continue;
            }

            DataIndex.Add(_LoadedData[a].name, a);
        }
    }

    public static void ClearResource ()
    {
        // LoadRate is left at its last value.
        Ins._LoadedData.Clear();
        Ins.DataIndex.Clear();
        Ins._IsEndLoad = false;
    }

    public void OnDestroy ()
    {
        Resources.UnloadUnusedAssets();
    }
}
