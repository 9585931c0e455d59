/*
 * Instantiates the MainSystem prefab as a child of this singleton object at Awake, except in the
 * debug scene, which already holds its own MainSystem.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class MainSystemCreater : Singleton<MainSystemCreater>
{
    //====================
    // private変数
    //====================
    [Header("メインシステムオブジェクト")]
    [SerializeField]
    GameObject _MainSystemObject;

    GameObject _SystemObject;


    //====================
    // MonoBehaviour他
    //====================
    public void Awake() {
        // A duplicate creator destroys itself, so only one builds the system.
        if(this != Singleton<MainSystemCreater>.Ins) {
            Destroy(gameObject);
            return;
        }

        int sceneIndex = SceneManager.GetActiveScene().buildIndex;

        // デバッグシーンは、メインシステムが入ってるし、ディファインも使えないのでskip
        if(sceneIndex == (int)SysDef.SceneIndex.DebugScene) {
            return;
        }

        // いまのシーンが、ゲームシーンの場合のみ、MainSystem用のGameObjectをInstantiateする
        CreateMainSystem();
    }

    public void CreateMainSystem() {
        // A previous instance is destroyed immediately rather than at frame end, so a repeated
        // call never leaves two systems alive at once.
        if(_SystemObject != null) {
            DestroyImmediate(_SystemObject.gameObject);
            _SystemObject = null;
        }

        var systemObject = _MainSystemObject;
        if(systemObject == null) {
            Debug.LogError("MainSystemCreater.cs: MainSystemリソースがありません");
            return;
        }

        var instance = Instantiate(systemObject) as GameObject;
        instance.transform.SetParent(transform);
        _SystemObject = instance;
    }
}
