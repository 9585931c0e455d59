/*
 * Tutorial progress: the current tutorial index, two end flags and two counter sets, which the
 * constructor allocates. SaveDataManager skips its gated saves while IsTutorialSaveEnd is false.
 */
using System;
using SaveUtil;

namespace Save
{
    /// <summary>
    /// チュートリアルセーブデータ
    /// </summary>
    [Serializable]
    public class Tutorial : SaveDataBase
    {
        public int TutorialIndex = 0;               // チュートリアルのこのシーンを実行していいか
        public bool IsTutorialEnd = false;
        public bool IsTutorialSaveEnd = false;
        public SaveBitCount[] TutorialFlags = new SaveBitCount[2];

        public Tutorial()
        {
            for (int i = 0; i < TutorialFlags.Length; ++i)
            {
                TutorialFlags[i] = new SaveBitCount();
            }
        }
    }
}
