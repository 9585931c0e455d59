using UnityEngine;

/// <summary>
/// ポーズ中も動かしたいオブジェクトに付け足す
/// </summary>
public class NonPauseObject : MonoBehaviour {

}
