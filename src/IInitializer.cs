using UnityEngine;

/// <summary>
/// IInitializerクラス
/// 初期化を行う関数
/// </summary>
public interface IInitializer {

    /// <summary>
    /// 初期化メソッド
    /// オーバーライドして使用する
    /// </summary>
    void OnTriggerInitialize();


}
