/*
 * Each frame moves this object to the world point under the mouse cursor, placed depth units in
 * front of the main camera.
 */
using UnityEngine;

public class LookTargetSlider:MonoBehaviour
{
    private Vector3 _mousePos = new Vector3();    //カメラからスクリーン位置
    private Vector3 _worldPos = new Vector3();    //スクリーン位置をワールドへ変換

    public float depth = 1f;   //カメラからオブジェクトまでの距離

    void Start()
    {

    }

    void Update()
    {
        //から顔までの距離分奥行きのあるスクリーン位置を求める
        _mousePos = Input.mousePosition;
        // ScreenToWorldPoint treats z as a distance from the camera in world units, so with depth
        // 1 the object stays one unit in front of the lens.
        _mousePos.z =depth; 

        //スクリーン位置をワールド位置へ変換
        _worldPos = Camera.main.ScreenToWorldPoint(_mousePos);

        //このオブジェクトの位置にワールド位置を代入
        transform.position = _worldPos;
    }
}
