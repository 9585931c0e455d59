using UnityEngine.EventSystems;


/// <summary>
/// レイキャストを行うリストに登録するインターフェース
/// イベントコライダーレイキャストを行うカメラ側に登録する
/// </summary>
public interface IRaycastCollector : IEventSystemHandler 
{
    /// <summary>
    /// レイキャスターを収集する
    /// </summary>
    /// <returns>Rayのリスト</returns>
    BaseRaycaster Collect();
}
