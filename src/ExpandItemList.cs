/*
 * Toggles a panel between collapsed and deployed by playing one animation clip forward or
 * backward. _state starts as Collapse; PlayAnim runs only from Collapse and ReverseAnim only from
 * Deploy, so repeated calls in the same direction are ignored. isAnimEnd is true only once the
 * panel is deployed and playback has stopped.
 */
using UnityEngine;

public class ExpandItemList : MonoBehaviour
{
    /// ////////////////////////////////////
    #region public変数
    public AnimationClip AnimationAsset;
    #endregion

    /// ////////////////////////////////////
    #region private変数

    enum State
    {
        Deploy,
        Collapse,
    }
    State _state;

    #endregion

    /// ////////////////////////////////////
    #region プロパティ
    public bool isAnimEnd
    {
        get { return (_state == State.Deploy && !GetComponent<Animation>().isPlaying); }
    }
    #endregion

    /// ////////////////////////////////////
    #region unity function
    void Start()
    {
        _state = State.Collapse;
    }

    void Update()
    {
    }

    #endregion

    /// ////////////////////////////////////
    #region public 関数
    /// <summary>
    /// 起動処理
    /// </summary>
    public void PlayAnim()
    {
        if (_state != State.Collapse) return;

        // Rewinds to the start at normal speed for a forward play.
        this.GetComponent<Animation>()[AnimationAsset.name].time = 0.0f;
        this.GetComponent<Animation>()[AnimationAsset.name].speed = 1.0f;

        this.GetComponent<Animation>().Play();

        _state = State.Deploy;
    }
    /// <summary>
    /// 終了処理
    /// </summary>
    public void ReverseAnim()
    {
        if (_state != State.Deploy) return;

        // Starts at the end, using the length of the component's default clip, with speed -1 so
        // the clip plays back to its start.
        this.GetComponent<Animation>()[AnimationAsset.name].time = GetComponent<Animation>().clip.length;
        this.GetComponent<Animation>()[AnimationAsset.name].speed = -1.0f;

        this.GetComponent<Animation>().Play();

        _state = State.Collapse;
    }
    #endregion

    /// ////////////////////////////////////
    #region private 関数
    #endregion
}
