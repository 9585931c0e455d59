using UnityEngine;

/// <summary>
/// Plays camera animator states whose names are built from "dreamcam" plus a number, and converts
/// between screen and world through the same camera.
/// </summary>
public class DreamCameraCtrl : MonoBehaviour
{
    #region Field

    private Camera CamCamera;

    private Animator CamAnimator;

    #endregion

    #region Method

    /// <summary>
    /// カメラポジションを再生する
    /// </summary>
    /// <param name="motNo">モーションファイル番号</param>
    public void PlayCamera(string motNo = "00") {
        string animName = "dreamcam" + motNo;

        // Skips replaying when layer 0 is already in that state, so calling every frame does not
        // restart the motion.
        if (CamAnimator.GetCurrentAnimatorStateInfo(0).IsName(animName))
        {
            return;
        }

        CamAnimator.Play(animName);
    }

    /// <summary>
    /// カメラポジションを再生する
    /// </summary>
    /// <param name="type">寝る体勢</param>
    /// <param name="isStart">開始ポジションか</param>
    public void PlayCamera(DreamPLCtrl.SleepingPosture type, bool isStart)
    {
        string animName = "dreamcam";

        // Posture values are zero-based but state names start at 1: posture 0 with isStart gives
        // "dreamcam10", without it "dreamcam11".
        animName += (int)type + 1;

        if (isStart)
        {
            animName += "0";
        } else
        {
            animName += "1";
        }

        // Unlike the other overload this always restarts the state, even if it is already playing.
        CamAnimator.Play(animName);
    }

    /// <summary>
    /// 座標がスクリーン上に表示された場合のRayを取得する
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public Ray GetRay(Vector3 pos)
    {
        return CamCamera.ScreenPointToRay(pos);
    }

    /// <summary>
    /// ワールド座標をスクリーン座標に変換する
    /// </summary>
    /// <param name="pos">変換したい座標</param>
    /// <returns>変換した座標</returns>
    public Vector2 WorldToScreen(Vector3 pos)
    {
        return (Vector2)CamCamera.WorldToScreenPoint(pos);
    }

    #endregion

    #region MonoBehaviour
    private void Awake()
    {
        CamCamera = this.transform.GetComponent<Camera>();

        CamAnimator = this.transform.GetComponent<Animator>();
    }

    // Use this for initialization
    private void Start() { }

    // Update is called once per frame
    private void Update() { }
    #endregion

}
