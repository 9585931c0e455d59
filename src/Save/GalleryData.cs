/*
 * Keeps gallery progress in a single GalleryInfo field, and GetCharacterInfo returns that same
 * object to callers.
 */
using System;
using static GallerySystem;
using SaveUtil;
using UnityEngine;

namespace Save {
	
	/// <summary>
	/// ギャラリーシステム・セーブデータ管理クラス
	/// </summary>
	[Serializable]
	public class GalleryData : SaveDataBase
    {
        public GalleryInfo Haruto = new GalleryInfo();   // どころ

        /// <summary>
        /// キャラのギャラリーデータを返す
        /// </summary>
        public GalleryInfo GetCharacterInfo()
        {
            // プレイヤー情報を持つイベントか
            GalleryInfo info = Haruto;
            // Both branches return the Haruto field, so the result is the same whether or not
            // MainSystem.Ins exists.
            if (MainSystem.Ins == null)
            {
                return info;
            }
            return info;
        }
    }

}
