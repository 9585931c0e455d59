/// <summary>
/// カメラエクセルバインド用データ
/// </summary>
[System.Serializable]
#pragma warning disable 1591
public struct CameraDataResource
{
    // ID
    public string ID;
    //座標情報
    public float PositionX;
    /// <summary>
    /// Being a struct, each assignment copies all seven floats and the ID reference, so editing a
    /// copy leaves the original unchanged.
    /// </summary>
    public float PositionY;
    public float PositionZ;
    //角度情報
    public float RotationX;
    public float RotationY;
    public float RotationZ;
    //追加画角情報
    public float fieldOfView;
}
