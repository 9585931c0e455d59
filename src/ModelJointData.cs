/*
 * Indexes a character model's parts and joints by name. Init looks for a child named "hm101" or
 * "hm102" and one named "hm001" or "hm002". From each it takes the direct children other than
 * "null" as parts and every transform under its "null" child as joints. Names are deduplicated
 * with the first occurrence winning and then mapped to list positions, so getJoint and getParts
 * resolve a name with one dictionary lookup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モデルのジョイントとパーツを名前で検索できるように保持する
/// </summary>
public class ModelJointData : MonoBehaviour
{
    #region プロパティ
    /// <summary>
    /// ローカルフォーカス
    /// </summary>
    public bool isLocalFocus { get; private set; }
    #endregion


    /// <summary>読み取ったジョイントリストキャッシュ</summary>
    [Disable]
    public List<Transform> Joint;

    /// <summary>読み取ったパーツリストキャッシュ</summary>
    [Disable]
    public List<Transform> Parts;

    /// <summary>初期化フラグ</summary>
    bool initflag;

    /// <summary>シーン非アクティブでも表示するか</summary>
    [Header("シーン非アクティブでも表示するか")]
    public bool isDebugLightActive;

    /// <summary>ジョイントのインデックスキャッシュ</summary>
    Dictionary<string, int> JointIndex = new Dictionary<string, int>();

    /// <summary>パーツのインデックスキャッシュ</summary>
    Dictionary<string, int> PartsIndex = new Dictionary<string, int>();

    /// <summary>スクリプトアタッチのシーン</summary>
    SceneController _scene;


    [Header("モデルのカリング処理一括")]
    public bool updateWhenOffscreen = true;

    /// <summary>スクリプトアタッチのシーン取得 </summary>
    SceneController Scene
    {
        get
        {
            _scene = _scene ?? this.GetComponentInParent<SceneController>();
            return _scene;
        }
    }

    #region Unityイベント

    /// <summary>初期化処理を実行する。</summary>
    void Awake()
    {
        // Indexes are built on Awake; if Reset clears the flag, getJoint rebuilds them on its next
        // call.
        Init();
    }

    /// <summary>
    /// リセットする
    /// </summary>
    public void Reset()
    {
        // Unity also calls Reset when the component is reset in the editor; getParts does not
        // check this flag.
        initflag = false;
    }


    /// <summary>
    /// 更新処理を実行します。
    /// </summary>
    public void Update()
    {

        //ここにはなにもいらない
    }
    #endregion

    /// <summary>
    /// 初期化する。
    /// </summary>
    public void Init()
    {
        // The flag is set first, so an Init that stops early is not retried by getJoint and leaves
        // the indexes partly or wholly empty.
        initflag = true;
        Joint = new List<Transform>();
        JointIndex = new Dictionary<string, int>();
        Parts = new List<Transform>();
        PartsIndex = new Dictionary<string, int>();
        Transform mode = null;
        // The loop stops at the first hit, so "hm101" is preferred over "hm102".
        for (int i = 1; i <= 2; i++)
        {
            mode = transform.FindChild("hm10" + i);
            if (mode != null)
            {
                break;
            }
        }

        if (mode == null)
        {
            // Returning here leaves both lists empty, so every later lookup returns null.
            Debug.LogError("ModelJointData Init Error");
            return;
        }
        Transform mode2 = null;
        for (int i = 1; i <= 2; i++)
        {
            mode2 = transform.FindChild("hm00" + i);
            if (mode2 != null)
            {
                break;
            }
        }

        if (mode2 == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        //パーツのリスト作る
        foreach (Transform child in mode)
        {
            if (child.name == "null")
            {
                continue;
            }

            // The duplicate check keeps names unique, which the Dictionary.Add calls below rely
            // on, since Add throws on a repeated key.
            if (!Parts.Exists(e => e.name == child.name))
            {
                Parts.Add(child);
            }


        }

        var joints = mode.FindChild("null");
        if (joints == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        //ジョイントのリスト作る
        foreach (var child in joints.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren includes the "null" transform itself and skips inactive
            // children.
            if (!Joint.Exists(e => e.name == child.name))
            {
                Joint.Add(child);
            }

        }
        //パーツのリスト作る
        foreach (Transform child in mode2)
        {
            if (child.name == "null")
            {
                continue;
            }

            // A part under the second root whose name was already taken from the first root is
            // dropped, so the first root wins.
            if (!Parts.Exists(e => e.name == child.name))
            {
                Parts.Add(child);
            }
        }

        var joints2 = mode2.FindChild("null");
        if (joints2 == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        //ジョイントのリスト作る
        foreach (var child in joints2.GetComponentsInChildren<Transform>())
        {
            if (!Joint.Exists(e => e.name == child.name))
            {
                Joint.Add(child);
            }

        }

        //インデックステーブルを作る
        for (int i = 0; i < Parts.Count; i++)
        {
            // Each name maps to its list position, for example the third part found gets index 2.
            PartsIndex.Add(Parts[i].name, i);
        }

        for (int i = 0; i < Joint.Count; i++)
        {
            JointIndex.Add(Joint[i].name, i);
        }

    }

    /// <summary>
    /// ジョイント情報を指定した名前から返す
    /// </summary>
    /// <param name="name"> 名前 </param>
    public Transform getJoint(string name)
    {

        if (initflag == false)
        {
            Init();
        }

        // A null or empty name, or one not found, returns null without logging.
        if (name.HasValue() && JointIndex.ContainsKey(name))
        {


            return Joint[JointIndex[name]];
        }

        return null;
    }

    /// <summary>
    /// パーツ情報を指定した名前から返す
    /// </summary>
    /// <param name="name"> 名前 </param>
    public Transform getParts(string name)
    {
        // An unknown name logs an error and returns null.
        if (!PartsIndex.ContainsKey(name))
        {
            Debug.LogError("ModelJointData　getParts Error : [" + name + "]");
            return null;
        }
        return Parts[PartsIndex[name]];
    }
}
