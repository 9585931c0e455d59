/// <summary>
/// PauseManager が止めないコンポーネントの目印
/// </summary>
public interface INonPause
{
}
