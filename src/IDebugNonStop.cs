/// <summary>
/// デバッグ用のタッチ停止の対象外にする目印
/// </summary>
public interface IDebugNonStop
{
}
