/// <summary>
/// 各シーン情報の定義
/// </summary>
public static class SceneDefine
{

    // 00:放置
    public const int OBBLoad = 0;

    // 01:LOGO
    public const int Logo = 1;

    // 02:Title
    public const int Title = 2;

    // 03:Main Menu
    public const int MainMenu = 3;

    // 04:冒険シーン
    public const int Adventure = 4;

    // 05:訪問シーン
    public const int Visitation = 5;

    // 06:夢シーン
    public const int Dream = 6;

    // 07:ハルト監視（仮）
    public const int LoadMonitoringHaruto = 7;

    // 08:アオイ監視（仮）
    public const int LoadMonitoringAoi = 8;

	// 09:冒険メニュー
	public const int AdventureMenu = 9;

	// 10:訪問メニュー
	public const int NewVisitMenu = 10;

    // 11;MonitoringTest
    public const int MonitoringTestMenu = 11;

    //12:MonitoringTest Aoi
    public const int MonitoringTest_Aoi = 12;

    // 13:MonitoringTest Haruto
    public const int MonitoringTest_Haruto = 13;
}
