/*
 * Keeps a list of LightData components that register themselves and applies the morning, afternoon
 * or night preset to all of them. Refreshes are deferred: AddData, RemoveData and TimeChange only
 * set a flag that the next Update consumes, so many changes in one frame cost a single Refresh.
 * Update also switches every light on or off when the parent scene's focus changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// ライトのロード
/// </summary>
public class LightController : Singleton<LightController>, ISceneEventHandler, ITimeChangeHandler
{
    private SceneController _scene;

    /// <summary>ライト状態変更が必要か</summary>
    bool isNeedUpdate = true;

    /// <summary>親シーンがアクティブか</summary>
    bool islocalfocus = true;


    /// <summary>ライトのリスト </summary>
    public List<LightData> Lights;

    #region プロパティ

    /// <summary>スクリプトアタッチのシーン取得</summary>
    public SceneController scene
    {
        get
        {
            // The parent SceneController is searched once and then cached.
            _scene = _scene ?? this.GetComponentInParent<SceneController>();
            return _scene;
        }
    }
    #endregion

    #region Unityイベント

    /// <summary>
    /// 初期化処理を実行します。
    /// </summary>
    public void Start()
    {
    }

    /// <summary>
    /// 更新処理を実行します。
    /// </summary>
    public void Update()
    {
        //リフレッシュ指示がある場合はリフレッシュ
        if (isNeedUpdate)
        {
            // The flag is cleared before Refresh, so a request raised during Refresh is served on
            // the next frame.
            isNeedUpdate = false;
            Refresh();
        }

        //シーンの状態が変わってる場合は、ライト情報を切り替える
        if (islocalfocus != scene.IsFocus)
        {
            // Lights are toggled only when focus changes; because the field starts true, a scene
            // that is unfocused at start switches its lights off on the first Update.
            islocalfocus = scene.IsFocus;
            lightenable = scene.IsFocus;
        }
    }

    #endregion
    #region プライベートメソッド

    /// <summary>
    /// ライト状態の割り当て
    /// </summary>
    public void Refresh()
    {

        // Both and any other value leave every light as it is.
        switch (Singleton<MainSystem>.Ins.TimeZoneNow)
        {
            case MainSystem.TimeZone.Morning:
                ChangeMorning();
                break;
            case MainSystem.TimeZone.Afternoon:
                ChangeDaytime();
                break;

            case MainSystem.TimeZone.Night:
                ChangeNight();
                break;
            case MainSystem.TimeZone.Both:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 夜用の指定を行う
    /// </summary>
    public void ChangeNight()
    {
     
        foreach (var light in Lights)
        {
            light.LoadNight();
        }
    }

    /// <summary>
    /// 昼用の挙動を行う
    /// </summary>
    public void ChangeDaytime()
    {
        foreach (var light in Lights)
        {
            light.LoadDaytime();
        }
    }

    /// <summary>
    /// 朝用の挙動を行う
    /// </summary>
    public void ChangeMorning()
    {
        foreach (var light in Lights)
        {
            light.LoadMorning();
        }
    }

    /// <summary>
    /// ライトの状態を割り当てる
    /// </summary>
    /// <param name="data"></param>
    public void AddData(LightData data)
    {
        //ライトリストに追加し、リフレッシュ指示を出す
        Lights.Add(data);
        // For example, five lights enabling in one frame set this five times but trigger one
        // Refresh.
        isNeedUpdate = true;
    }

    /// <summary>
    /// ライトの情報を削除する
    /// </summary>
    /// <param name="data"></param>
    public void RemoveData(LightData data)
    {

        //ライトリストから取り除き、リフレッシュ指示を出す
        Lights.Remove(data);
        isNeedUpdate = true;
    }
    public void TimeChange(MainSystem.TimeZone zone)
    {

        //リフレッシュ指示を出す
        isNeedUpdate = true;
    }
    /// <summary>
    /// Write-only: pushes the scene focus to each light, which combines it with its preset's Enable
    /// flag.
    /// </summary>
    public bool lightenable
    {
        set
        {
            foreach (var light in Lights)
            {
                light.lightenable = value;
            }
        }
    }
    #endregion

    #region パブリックメソッド
    public void SceneStart()
    {
        // Runs Update at once so that pending refreshes and the focus check apply on scene start.
        Update();
    }

    public void SceneEnd()
    {

    }
    #endregion
}
