/*
 * Collects system-wide constants: the debug scene index, game start and scenario states, fixed
 * scenario and item IDs, and the date format, plus two checks that classify a scenario ID by the
 * marker strings below.
 */
using UnityEngine;

/// <summary>
/// システム系の定義
/// </summary>
public class SysDef
{
    public const int VERSION = 1;

    /// <summary>
    /// シーン番号（SceneDefine）のうち、ビルドに含まれないデバッグシーン。メインシステムを自前で持つ
    /// </summary>
    public enum SceneIndex
    {
        DebugScene = 14,
    }
    /// <summary>
    /// _InGameStartState列挙体を使用してください
    /// NEW_GAME      初めから
    /// CONTINUE      コンティニュー
    /// </summary>
    public enum InGameStartState
    {
        /// <summary>
        /// NONE is the first member and so the enum's default value, which means an unset field
        /// reads as NONE.
        /// </summary>
        NONE,
        NEW_GAME,
        CONTINUE,
    }
 
    /// <summary>
    /// 主人公シナリオ状態
    /// </summary>
    public enum ScenarioState
    {
        NORMAL,            // 通常
        WAIT,             // 彼女ウェイト
        ENDLESS,		// エンドレス
    }

    /// <summary>
    /// 主人公デフォルトシナリオID
    /// </summary>
    public const string DefaultScenarioIDHaruto = "ev1_0000";

    /// <summary>
    /// 主人公チュートリアル終了シナリオID
    /// </summary>
    public const string TutorialEndScenarioIDHaruto = "ev1_0101";

    /// <summary>
    /// 主人公チュートリアルセーブ終了シナリオID
    /// </summary>
    public const string TutorialSaveEndScenarioIDHaruto = "ev1_0023";

    public const string EndlessScenarioIDHaruto = "ev1_0695";

    public const string DefaultUnderwearItemID_Haruto = "item1_ID_2010";

    #region 二人の放課後独自ロジック

    public static bool IsWaitMode( string id )
    {
        // Contains matches the marker anywhere in the ID, not only as a prefix, so any ID with
        // these two characters in a row counts. A null id throws.
        if( id.Contains( WaitID ) )
        {
            return true;
        }

        return false;
    }

    public static bool IsEndlessMode( string id )
    {
        if( id.Contains( EndLessID ) )
        {
            return true;
        }

        return false;
    }

    #endregion

    public const string WaitID = "90";
    public const string EndLessID = "95";

    /// <summary>
    /// デバグ用
    /// 彼女主人公デフォルトシナリオID
    /// </summary>
    public const string DefaultScenarioIDAoi = "ev2_0000";

    /// <summary>
    /// 通知メール、スケジュールの日付フォーマット
    /// </summary>
    public const string DateFormat = "yyyy/MM/dd HH:mm:ss";
}
