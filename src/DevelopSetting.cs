/*
 * ScriptableObject of developer switches: Excel debug log display, stopping Excel auto-import, a
 * per-person choice for individual handling, and AssetBundle use in the editor.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class DevelopSetting : ScriptableObject
{
    public enum Person
    {
        /// <summary>
        /// Anyone is 0, so it is the default value of Personal.
        /// </summary>
        Anyone = 0,
        Welmetor,
        Mivilio,
        Belravia,
        Solrolia,
        Briridor,
        Braririo,
        Enjoy,
    }

    [Header( "エクセルのデバッグログを表示するかどうか" )]
    public bool ExcelDebugLogDisplay = false;

    [Header( "エクセル自動更新を止める" )]
    public bool IsStopAutoImport = false;

    [Header( "各々の専用処理設定" )]
    public Person Personal;

    [Header( "エディタ上でのAssetBundleの使用を有効化する" )]
    public bool IsUseAssetBundleOnEditor = false;



};
