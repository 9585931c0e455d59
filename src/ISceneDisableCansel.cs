using UnityEngine.EventSystems;

/// <summary>
/// シーンの非アクティブ化で表示を切り替えない子オブジェクトの目印
/// </summary>
public interface ISceneDisableCansel : IEventSystemHandler
{
}
