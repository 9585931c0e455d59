/*
 * Ties a GameObject to a SceneMan scene. It parses its own name into the scene enum and registers
 * with SceneMan while it is enabled. When focus changes, it shows or hides its direct children,
 * notifies ISceneEventHandler components, and then raises the enter or exit event. Awake creates a
 * "Common" object from an asset when no object tagged Common exists. Time changes are passed on to
 * ITimeChangeHandler components.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// シーンのオブジェクトに対してイベントを通知するクラス
/// </summary>
public class SceneController : MonoBehaviour {

    private const string CommonPath = "Prefabs/Common";

    //シーン取得
    public SceneMan.Scene Scene { get; private set; }

    //フォーカスされているか
    public bool IsFocus { get; private set; }

    private List<ChildInfo> ChildList = new List<ChildInfo>() ;

    /// <summary>
    /// Empty default handlers let these events be invoked with no subscribers.
    /// </summary>
    public event Action EvSceneEnter = () => { }, EvSceneExit = () => { };
    //----------------------------------------------------------
    void Awake ()
    {
        // The object name must match a SceneMan.Scene member; for example, an object named
        // Monitoring maps to SceneMan.Scene.Monitoring.
        Scene = StringExtensions.ToEnum<SceneMan.Scene>(gameObject.name);

        var common = GameObject.FindGameObjectWithTag ("Common");
        // When a tagged Common object already exists, later controllers skip creating one.
        if (common != null) return;

        UnityEngine.Object resource = AB.AssetBundleManager.LoadAsset (CommonPath);
        GameObject commonInstance = Instantiate (resource) as GameObject;
        commonInstance.name = "Common";
    }
    //----------------------------------------------------------
    void Start ()
    {
        UpdateList();
    }
    void OnEnable ()
    {
        SceneMan.AddController(this);
    }
    void OnDisable ()
    {
        SceneMan.RemController(this);
    }
    //----------------------------------------------------------
    public void SceneActive(bool active)
    {
        //もし、すでにアクティブがセットされてたら処理を飛ばす
        if (IsFocus == active) return;
        IsFocus = active;

        // The snapshot is taken before the children are hidden, so on refocus only the children
        // that were active at that moment are turned back on.
        if (!active) UpdateList();

        // In the Monitoring scene, children keep their state, but handlers are still notified.
        if (Scene != SceneMan.Scene.Monitoring)
            SetActiveChildren(active);

        if (active)
        {
            ExecuteEnter();
        }
        else
        {
            ExecuteExit();
        }
    }
    public void SceneDelete ()
    {
        // Exit notifications run before the controller is unregistered and destroyed; if it is
        // already unfocused, SceneActive does nothing.
        SceneActive (false);
        SceneMan.RemController (this);
        Destroy (gameObject);
    }
    //----------------------------------------------------------
    public void TimeChange (MainSystem.TimeZone zone)
    {
        ExecuteEventsEx.ExecuteChildrens<ITimeChangeHandler>(gameObject, null, (ITimeChangeHandler t, BaseEventData e) =>
        {
            t.TimeChange(zone);
        });
    }
    private void SetActiveChildren(bool active)
    {
        foreach (var child in ChildList)
        {
            // Children that handle ISceneDisableCansel are never toggled.
            if (ExecuteEvents.CanHandleEvent<ISceneDisableCansel>(child.gameObject)) continue;
            // Destroyed children stay in the list until the next UpdateList; Unity's null
            // comparison skips them.
            if (child.gameObject == null) continue;
            if (child.isActive == false) continue;

            child.gameObject.SetActive(active);
        }
    }

    private void UpdateList ()
    {
        ChildList.Clear();

        // Enumerating the transform yields only direct children, not deeper descendants.
        foreach (Transform t in this.transform)
        {
            var info = new ChildInfo(t.gameObject);
            ChildList.Add(info);
        }
    }

    [Serializable]
    class ChildInfo
    {
        public ChildInfo (GameObject obj)
        {
            this.gameObject = obj;
            this.isActive = obj.activeSelf;
        }
        public GameObject gameObject { get; private set; }
        public bool isActive { get; private set; }
    }

    /// <summary>
    /// Child handlers run before subscribers to EvSceneEnter.
    /// </summary>
    private void ExecuteEnter()
    {
        ExecuteEventsEx.ExecuteChildrens<ISceneEventHandler>(gameObject, null, (target, y) =>
        {
            target.SceneStart();
        });

        EvSceneEnter();
    }

    private void ExecuteExit ()
    {
        ExecuteEventsEx.ExecuteChildrens<ISceneEventHandler>(gameObject, null, (target, y) =>
        {
            target.SceneEnd();
        });

        EvSceneExit();
    }
}
