/*
 * Collects registered IInitializer objects and runs them after save data finishes loading,
 * publishing progress through Rate. Initialize drops null entries and starts a coroutine that
 * waits until SaveDataManager reports InitRate 1, then calls OnTriggerInitialize on each entry,
 * one per frame. Entry and Exit let components join or leave the list while an instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameInitializer : Singleton<InGameInitializer>
{
    [SerializeField]
    private float _Rate; //進捗率

    public float Rate
    {
        get {
            // Reads clamp the stored value into 0..1.
            _Rate = Mathf.Clamp01(_Rate);
            return _Rate;
        }
        set
        {
            _Rate = value;
        }
    }

    private List<IInitializer> _InitializeList = new List<IInitializer>();


    void Awake()
    {
        if (this != Ins)
        {
            Destroy(gameObject);
            return;
        }
    }

    void CheckListNull()
    {
        Debug.Log("[InGameInitializer][0]");
        // Walks backwards so RemoveAt does not shift entries still to be checked.
        for (int i = _InitializeList.Count - 1; i >= 0; i--)
        {
            Debug.Log("[InGameInitializer][1]"+i);
            if (_InitializeList[i] == null)
            {
                Debug.Log("[InGameInitializer][2]" + i);
                _InitializeList.RemoveAt(i);
            }
        }
    }

    public void Initialize()
    {
        
        if (_InitializeList == null)
        {
            Debug.Log("[InGameInitializer][3]");
            _Rate = 1;
            return;
        }

        _Rate = 0;

        CheckListNull();

        Debug.Log("[InGameInitializer][4]");

        // Returns at once; the work and the final Rate of 1 come later in the coroutine, after the
        // log below.
        StartCoroutine(InitializeLoadCoroutine());

        Debug.Log("[InGameInitializer][10]EndInitialize");
    }
    
    IEnumerator InitializeLoadCoroutine()
    {
        Debug.Log("[InGameInitializer][5]");
        while (SaveDataManager.I.InitRate < 1)
        {
            yield return null;
        }
        
        Debug.Log("[InGameInitializer][6]");

        int loadCount = 0;
        // Rate rises by 1/count per entry, so four entries give 0.25, 0.5, 0.75 and 1. The list
        // must not change while this loop is suspended, as enumerating a modified List throws.
        foreach (IInitializer init in _InitializeList)
        {

            Debug.Log("[InGameInitializer][7]" + init.GetType().ToString());

            init.OnTriggerInitialize();

            loadCount++;
            _Rate = (float)loadCount / _InitializeList.Count;

            Debug.Log("[InGameInitializer][8]" + _Rate);

            yield return null;
        }
        
        _Rate = 1;

        Debug.Log("[InGameInitializer][9]EndCorutine");
    }

    public void Add(IInitializer init)
    {
        _InitializeList.AddUnique(init);
    }

    private void Remove(IInitializer init)
    {
        if (_InitializeList.Contains(init) == false)
            return;

        _InitializeList.Remove(init);
    }

    public static bool IsReady
    {
        get
        {
            if (InGameInitializer.Ins == null)
                return false;
            return true;
        }
    }

    public static void Entry(IInitializer init)
    {
        if (IsReady == false)
            return;

        InGameInitializer.Ins.Add(init);
    }

    public static void Exit(IInitializer init)
    {
        if (IsReady == false)
            return;

        InGameInitializer.Ins.Remove(init);
    }
}
