/*
 * Loads the equipment motion table for the current character from a comma-separated text asset at
 * Awake and answers lookups by prefab name, optionally narrowed by joint name. Each row with a
 * non-blank first cell becomes one ItemInfo: column 0 is the prefab name, 1 the joint, 3 the
 * motion type label, and 4 to 9 an optional idle position and Euler rotation. A lookup returns the
 * first matching row, or a default ItemInfo with a null name and the _InVaild type when no row
 * matches.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
///
/// 備品のモーション情報を保持する
/// 
/// </summary>
public class ItemMotionInfo : Singleton<ItemMotionInfo>
{
    #region 定数

    /// <summary>
    /// 備品データベースのパス
    /// </summary>
    private const string ExcelDataPath = "Data/04Monitoring/MonitoringItemInfo{0}_ObjInfo";

    #endregion

    /// <summary>
    /// モーションタイプ
    /// </summary>
    public enum MotionType
    {
        /// <summary>
        /// 使用不可
        /// </summary>
        _InVaild,

        /// <summary>
        /// ワールド座標
        /// </summary>
        World,

        /// <summary>
        /// ワールドイベント座標
        /// </summary>
        WorldEvent,

        /// <summary>
        /// 再生直後
        /// </summary>
        DispChange,

        /// <summary>
        /// イベント制御
        /// </summary>
        AnimEvent,
    }

    #region インナークラス

    /// <summary>
    /// モーション情報
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    [System.Serializable]
    public struct ItemInfo
    {
        /// <summary>アイテム名</summary>
        public string PrefabName { get; private set; }

        /// <summary>アイテムジョイント名</summary>
        public string Joint { get; private set; }

        /// <summary>モーションタイプ</summary>
        public MotionType _MotionType { get; private set; }

        /// <summary>待機座標</summary>
        public Vector3 IdlePosition { get; private set; }

        /// <summary>待機回転</summary>
        public Vector3 IdleRotationEuler { get; private set; }

        /// <summary>待機データの有無</summary>
        public bool IsNotIdleData { get; private set; }

        /// <summary>
        /// 情報作成
        /// </summary>
        /// <param name="values"> In 条数情報 </param>
        public void CreateFromExcel(string[] values)
        {
            // A row needs at least ten cells, because IsContainsIdleData reads up to index 9;
            // column 2 is never read.
            PrefabName = values[0];
            Joint = values[1];

            // Column 3 holds the label, which PerseMotionType maps to an enum value.
            _MotionType = PerseMotionType(values[3]);

            // 待機情報をチェック
            if(!IsContainsIdleData(values))
            {
                // All six idle cells blank: the flag is set and the vectors keep their zero
                // defaults, and InstallationItem then skips pinning.
                IsNotIdleData = true;
                return;
            }

            IsNotIdleData = false;
            // If any one of the six cells is filled, all six are parsed; for example cells
            // "1,0,2,0,90,0" give IdlePosition (1,0,2) and rotation (0,90,0).
            IdlePosition = new Vector3(values[4].ToFloat(), values[5].ToFloat(), values[6].ToFloat());
            IdleRotationEuler = new Vector3(values[7].ToFloat(), values[8].ToFloat(), values[9].ToFloat());
        }

        /// <summary>
        /// 待機座標回転情報が含まれているかチェック
        /// </summary>
        bool IsContainsIdleData(string[] values)
        {
            if(values[4].HasValue()) { return true; }
            if(values[5].HasValue()) { return true; }
            if(values[6].HasValue()) { return true; }

            if(values[7].HasValue()) { return true; }
            if(values[8].HasValue()) { return true; }
            if(values[9].HasValue()) { return true; }

            return false;
        }

        /// <summary>
        /// モーションタイプ解析
        /// </summary>
        /// <param name="value">モーションタイプの文字列</param>
        /// <returns>モーションタイプ</returns>
        MotionType PerseMotionType(string value)
        {
            // The match is exact, so any other text, including a label with extra spaces, maps to
            // _InVaild.
            switch(value)
            {
                case "ワールド座標":
                    return MotionType.World;

                case "ワールドイベント":
                    return MotionType.WorldEvent;

                case "再生直後":
                    return MotionType.DispChange;

                case "イベント制御":
                    return MotionType.AnimEvent;

                default:
                    return MotionType._InVaild;
            }
        }
    }

    #endregion

    //------------------<< 起動ステートメソッド>>----------------//

    #region Unityイベント

    /// <summary>
    /// 初期化処理を実行します。
    /// </summary>
    private void Awake()
    {
        CheckInstance();

        // The table is read once here; no other member reloads it, so the character number at
        // Awake decides the file for this instance's lifetime.
        ExcelLoad();
    }

    /// <summary>
    /// 開始処理を実行します。
    /// </summary>
    private void Start()
    {

    }

    /// <summary>
    /// 更新する
    /// </summary>
    private void Update()
    {

    }
    #endregion

    #region メンバ

    // 備品モーションデータベース
    List<ItemInfo> _DataBase = new List<ItemInfo>();

    #endregion

    #region パブリックメソッド

    /// <summary>
    /// モーションタイプを取得する
    /// </summary>
    /// <param name="prefabID">In プレハブ名</param>
    /// <param name="joint"> In ジョイント名 </param>
    /// <returns> 対象モーションタイプ </returns>
    public ItemMotionInfo.MotionType GetMotionType(string prefabID, string joint)
    {

            return GetItemInfo(prefabID, joint)._MotionType;
    }

    /// <summary>
    /// モーションタイプを取得する
    /// </summary>
    /// <param name="prefabID">In プレハブ名</param>
    /// <returns> 対象モーションタイプ </returns>
    public ItemMotionInfo.MotionType GetMotionType(string prefabID)
    {
        return GetItemInfo(prefabID)._MotionType;
    }

    /// <summary>
    /// アイテム情報を取得する
    /// </summary>
    /// <param name="prefabID">In プレハブ名</param>
    /// <param name="joint"> In ジョイント名 </param>
    /// <returns> 対象アイテム情報 </returns>
    public ItemInfo GetItemInfo(string prefabID, string joint)
    {
        // A blank joint falls back to the name-only search, which logs a warning rather than an
        // error on a miss.
        if(!joint.HasValue())
        {
            return GetItemInfo(prefabID);
        }

        // List.Find returns the first match in file order, or default(ItemInfo) when nothing
        // matches.
        var info = _DataBase.Find(i=>(i.PrefabName == prefabID && i.Joint == joint));

        if(!info.PrefabName.HasValue())
        {
            Debug.LogError("ItemInfo GetItemInfo 検索エラー " + prefabID + " / " + joint);
        }

        return info;
    }

    /// <summary>
    /// アイテム情報を取得する
    /// </summary>
    /// <param name="prefabID">In プレハブ名</param>
    /// <returns> 対象アイテム情報 </returns>
    public ItemInfo GetItemInfo(string prefabID)
    {
        // With duplicate prefab names in the table, only the first row is ever returned here.
        var info = _DataBase.Find(i=>(i.PrefabName == prefabID));

        if(!info.PrefabName.HasValue())
        {
            Debug.LogWarning("ItemInfo GetItemInfo 検索エラー " + prefabID);
        }

        return info;
    }

    #endregion

    #region プライベートメソッド

    /// <summary>
    /// エクセル読み込みデータ設定 
    /// </summary>
    void ExcelLoad()
    {
        // データベースを作る
        _DataBase.Clear();

        // モーション情報を読み取る
        string latest_path = ExcelDataPath.Formats((int)Singleton<MainSystem>.Ins.CharacterNoNow +1);

        // The path is the template with the character number plus one, so character 0 reads
        // "...MonitoringItemInfo1_ObjInfo"; the using block disposes the reader after the last
        // line.
        using(StreamReader streamReader = new StreamReader(TextAssetUtility.OpenStream(latest_path)))
        {
            while(!streamReader.EndOfStream)
            {
                string lineString = streamReader.ReadLine();

                // The line is split on every comma, and a blank first cell skips the row, which
                // also drops empty lines.
                string[] values = lineString.Split(',');
                if(!values[0].HasValue())
                {
                    // 読み飛ばしを行う
                    continue;
                }

                // ItemInfo is a struct, so CreateFromExcel must run on this local variable before
                // the filled copy is added to the list.
                var info = new ItemInfo();
                info.CreateFromExcel(values);

                _DataBase.Add(info);
            }
        }
    }

    #endregion
}
