/*
 * Stores a world-space position for this object, set in the Inspector.
 */
using UnityEngine;

// シーンのカメラがオブジェクトにラップした時に描画する座標位置を返す
public class TopicPosition : MonoBehaviour
{
    [Header("生成位置（ワールド座標）")]
    public Vector3 CreatePosition;
}
