using UnityEngine;

/// <summary>
/// アニメーションイベントで立つフラグ。受け取った側が FlagOff で下ろす
/// </summary>
public class UIAnimatorFlag : MonoBehaviour
{
    public bool Flag { get; private set; }

    /// <summary>
    /// アニメーションイベントから呼ばれる
    /// </summary>
    public void FlagOn()
    {
        Flag = true;
    }

    public void FlagOff()
    {
        Flag = false;
    }
}
