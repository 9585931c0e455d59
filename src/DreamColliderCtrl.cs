/*
 * Places a pair of weapon hit colliders, a small near one and a larger far one, on joints of the
 * player model and reports where they are. Start reads a CSV table for the current character that
 * maps joint numbers to bone paths and marks which of five sleeping postures may use each joint,
 * then reparents six range colliders onto their joints. SetHitColliderRandom picks an allowed
 * joint for a posture, refusing the exact posture and joint pair it already holds, while
 * SetHitCollider takes a given joint; both record what they chose. Awake allocates the tables and
 * finds the colliders that Start and the setters rely on.
 */
using System.Collections.Generic;
using UnityEngine;

public class DreamColliderCtrl : MonoBehaviour
{
    #region constant Field

    /// <summary>
    /// NearColliderのスケールサイズ
    /// </summary>
    private const float NEARHIT_SCALE = 0.2f;

    /// <summary>
    /// FarColliderのスケールサイズ
    /// </summary>
    private const float FARHIT_SCALE = 0.5f;

    /// <summary>
    /// 寝る体勢の数
    /// </summary>
    private const int POSTURE_NUM = 5;
    #endregion

    #region enum

    /// <summary>
    /// コライダータイプ
    /// </summary>
    public enum ColliderType
    {
        /// <summary>
        /// 近接
        /// </summary>
        Near,
        /// <summary>
        /// 遠距離
        /// </summary>
        Far,
        /// <summary>
        /// 総数
        /// </summary>
        Num
    }

    /// <summary>
    /// ジョイント名前
    /// </summary>
    public enum JointName
    {
        _j001 = 1,
        _j002,
        _j003,
        _j004,
        _j005,
        _j006,
        _j007,
        _j008,
        _j009,
        _j010,
        _j011,
        _j012,
        /// <summary>
        /// Values match the names only up to _j012 = 12; from here _j014 is 13, _j015 14, _j018 15,
        /// _j019 16 and Num 17. SetHitCollider looks up the integer value, not the name's digits,
        /// in HitJointPath.
        /// </summary>
        _j014,
        _j015,
        _j018,
        _j019,
        /// <summary>
        /// 総数
        /// </summary>
        Num
    }
    #endregion

    #region Field

    /// <summary>
    /// ヒットコライダー位置
    /// </summary>
    private List<int>[] HitJointList;

    /// <summary>
    /// ヒットジョイントパス
    /// </summary>
    private Dictionary<int, string> HitJointPath;

    /// <summary>
    /// 当たり判定
    /// </summary>
    private GameObject[] HitColliderObj;

    /// <summary>
    /// 現在設置されている場所
    /// </summary>
    private DreamPLCtrl.SleepingPosture NowAttachPosture;

    /// <summary>
    /// Together with NowAttachPosture, the pair the random pick will not repeat.
    /// </summary>
    private int NowAttachJointNo;

    #endregion

    #region Method

    /// <summary>
    ///　ランダムで武器の当たり判定の位置を変更する
    /// </summary>
    /// <param name="type">寝る体勢</param>
    public void SetHitColliderRandom(DreamPLCtrl.SleepingPosture type)
    {
        int next = 0;
        do
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays inside
            // the posture's list; the list needs at least one entry.
            int random = Random.Range(0, HitJointList[(int)type].Count);

            next = HitJointList[(int)type][random];

        } while (type == NowAttachPosture && next == NowAttachJointNo);

        // 次の場所を取得
        GameObject NextParent = GetJointObject(next);

        // 次の場所にセットする
        for (int i = 0; i < (int)ColliderType.Num; i++)
        {
            // Setting parent keeps the world position, so the next line snaps it to the joint's
            // origin; the scale below is local and so combines with the joint's own scale.
            HitColliderObj[i].transform.parent = NextParent.transform;
            HitColliderObj[i].transform.position = NextParent.transform.position;

            if (i == (int)ColliderType.Near)
            {
                HitColliderObj[i].transform.localScale = new Vector3(NEARHIT_SCALE, NEARHIT_SCALE, NEARHIT_SCALE);
            }
            else if (i == (int)ColliderType.Far)
            {
                HitColliderObj[i].transform.localScale = new Vector3(FARHIT_SCALE, FARHIT_SCALE, FARHIT_SCALE);
            }
        }

        // 今どこに場所があるかを更新
        NowAttachPosture = type;
        NowAttachJointNo = next;
    }

    /// <summary>
    ///　指定されたジョイントに武器の当たり判定の位置を変更する
    /// </summary>
    /// <param name="type">寝る体勢</param>
    /// <param name="joint">コライダーの位置ジョイント</param>
    public void SetHitCollider(DreamPLCtrl.SleepingPosture type, JointName joint)
    {
        // 次の場所を取得
        GameObject NextParent = GetJointObject((int)joint);

        // 次の場所にセットする
        for (int i = 0; i < (int)ColliderType.Num; i++)
        {
            HitColliderObj[i].transform.parent = NextParent.transform;
            HitColliderObj[i].transform.position = NextParent.transform.position;

            if (i == (int)ColliderType.Near)
            {
                HitColliderObj[i].transform.localScale = new Vector3(NEARHIT_SCALE, NEARHIT_SCALE, NEARHIT_SCALE);
            }
            else if (i == (int)ColliderType.Far)
            {
                HitColliderObj[i].transform.localScale = new Vector3(FARHIT_SCALE, FARHIT_SCALE, FARHIT_SCALE);
            }
        }

        // 今どこに場所があるかを更新
        NowAttachPosture = type;
        NowAttachJointNo = (int)joint;
    }

    /// <summary>
    ///　武器の当たり判定の位置が返す
    /// </summary>
    /// <returns></returns>
    public Vector3 GetHitColliderPos()
    {
        return HitColliderObj[(int)ColliderType.Near].transform.position;
    }

    /// <summary>
    ///　指定したパス番号をつかい、GameObjecを取得する
    /// </summary>
    /// <param name="pathNo"></param>
    /// <returns></returns>
    private GameObject GetJointObject(int pathNo)
    {
        // Table paths are relative to PL/hm001/null under this object's parent. A number absent
        // from the table throws KeyNotFoundException, and a child not found makes .gameObject
        // throw.
        string joint = "PL/hm001/null/" + HitJointPath[pathNo];

        GameObject jointObject = transform.parent.FindChild(joint).gameObject;

        return jointObject;
    }

    /// <summary>
    ///　ジョイントの位置にコライダーをセットする
    /// </summary>
    private void SetRangeCollider()
    {
        // These six numbers must already be in HitJointPath, which is why Start calls this after
        // SetHitJointTableData.
        int[] setRangeNo = new int[6]{
            (int)JointName._j001,
            (int)JointName._j004,
            (int)JointName._j006,
            (int)JointName._j007,
            (int)JointName._j010,
            (int)JointName._j011};

        foreach (int no in setRangeNo)
        {
            string path = HitJointPath[no];

            // Uses the path's last five characters: a path ending in _j004 gives
            // RangeCollider/RangeCollider_j004. A path shorter than five characters makes
            // Substring throw.
            string rangeName = "RangeCollider/" + "RangeCollider" + path.Substring(path.Length - 5, 5);
            GameObject rangeObj = transform.parent.FindChild(rangeName).gameObject;
            GameObject setPoint = GetJointObject(no);
            rangeObj.transform.parent = setPoint.transform;
            // After reparenting, local scale one makes the range collider take on the joint's
            // scale.
            rangeObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    private void SetHitJointTableData()
    {
        // Table files are numbered from 1: CharacterNoNow 0 opens
        // Data/07Dream/HitJointTable1_hit1.
        int stageNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

        var tex = TextAssetUtility.OpenStream("Data/07Dream/HitJointTable" + stageNo + "_hit1");

        using (var reader = new System.IO.StreamReader(tex))
        {
            while (!reader.EndOfStream)
            {
                //１行読み込み 
                var line = reader.ReadLine();

                // A row is number, path, then five posture columns; the row 4,path,x,,x,, adds
                // joint 4 to postures 0 and 2. Fewer than seven fields throws, and a repeated
                // number makes Dictionary.Add throw.
                string[] dataRow = line.Split(new char[] { ',' });
                int howMany = 0;
                int number = Utility.ParseInt(dataRow[howMany++]);
                HitJointPath.Add(number, dataRow[howMany++]);

                for (int i = 0; i < POSTURE_NUM; i++)
                {
                    string data = dataRow[(howMany++)];

                    if (data != string.Empty)
                    {
                        HitJointList[i].Add(number);
                    }
                }
            }
        }
    }
    #endregion

    #region MonoBehaviour

    void Awake()
    {
        HitJointList = new List<int>[POSTURE_NUM];

        for (int i = 0; i < POSTURE_NUM; i++)
        {
            HitJointList[i] = new List<int>();
        }

        HitJointPath = new Dictionary<int, string>();

        HitColliderObj = new GameObject[(int)ColliderType.Num];

        // Both hit colliders are siblings of this object, found by name under its parent.
        HitColliderObj[(int)ColliderType.Near] = transform.parent.FindChild("NearHitCollider").gameObject;

        HitColliderObj[(int)ColliderType.Far] = transform.parent.FindChild("FarHitCollider").gameObject;
    }

    void Start()
    {
        SetHitJointTableData();
        SetRangeCollider();
    }
    #endregion

}
