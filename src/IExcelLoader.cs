using UnityEngine.EventSystems;

/// <summary>
/// エクセルクラスからの受信
/// </summary>
public interface IExcelLoader : IEventSystemHandler
{
    /// <summary>
    /// 初期化をかける
    /// </summary>
    void ExcelInit();
}
