/*
 * At Start, places DotNum clones of the child named "Dot" on a circle around this object and
 * destroys the template. After that the whole ring turns 1 degree clockwise on every frame, so its
 * speed follows the frame rate.
 */
using UnityEngine;

/// <summary>
/// 指定された数の点を、円状に配置します。
/// Dotは渡されたGameObjectのクローンです。
/// Radius参照。
/// </summary>
public class LoadingRing : MonoBehaviour
{
    [Header("点の数")]
    public int DotNum = 10;

    [Header("点の半径")]
    public float Radius = 60f;

    private Transform _dotObject;

    // Use this for initialization
    void Start()
    {
        setDots();
        PlayStart();
    }

    // 常に右回転します
    void Update()
    {
        transform.Rotate(Vector3.forward, -1f);
    }

    /// <summary>
    /// 表示用のドットを規定の数生成
    /// </summary>
    private void setDots()
    {
        _dotObject = transform.FindChild("Dot");
        // Without a Dot child no dots are made and the template is not destroyed.
        if (_dotObject == null)
        {
            return;
        }

        // The angle step is negative, so dots are laid out clockwise; with 10 dots they are 36
        // degrees apart.
        var rot = -Mathf.PI * 2f / DotNum;  // 点と点の角度
        for (int i = 0; i < DotNum; i++)
        {
            // 本来の2次元座標
            float w = Screen.width / 1920f;
            // Sine gives x and cosine gives y, so dot 0 sits straight above the centre. The radius
            // is scaled by screen width over 1920 and then by 3, so Radius 60 on a 1920-wide
            // screen puts dots 180 units from the centre.
            float x = transform.position.x + (Mathf.Sin(rot * i) * Radius * w * 3);
            float y = transform.position.y + (Mathf.Cos(rot * i) * Radius * w * 3);

            var pos = new Vector3(x, y, 0);

            var name = "Dot" + i.ToString();
            var dotClone = (GameObject)Instantiate(_dotObject.gameObject, pos, transform.rotation);
            dotClone.name = name;
            dotClone.transform.SetParent(transform);
            dotClone.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        GameObject.Destroy(_dotObject.gameObject);  // ドットのオリジナルは消しておく
    }

    void PlayStart()
    {
    }

    /// <summary>
    /// アニメ再生（指定順でずらす）
    /// </summary>
    /// <param name="cnt">何番目</param>
    /// <param name="elem"></param>
    private void AnimPlay(int cnt, GameObject elem)
    {
        var anim = elem.GetComponent<Animator>();
        if (anim == null)
        {
            return;
        }

        // Each dot's animation starts at its share of the cycle, so dot 5 of 10 starts halfway;
        // the value is capped at 1.
        var num = cnt / (float)DotNum;
        if (num > 1)
        {
            num = 1;
        }

        anim.Play("Play", 0, num);
    }

    void OnEnable()
    {
        PlayStart();
    }
}
