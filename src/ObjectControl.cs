using UnityEngine;

/// <summary>
/// UIImageTab以外でGameObjectをアクティブにできないため
/// 専用スクリプトを作成
/// </summary>
public class ObjectControl : MonoBehaviour
{    
    /// <summary>
    /// 指定のGameObjectをアクティブにする
    /// </summary>
    /// <param name="path"></param>
    public void setActiveTrue( string path )
    {
        // Public methods taking a string, so they can be bound as UI event targets.
        setObjectActive( path, true );
    }

    /// <summary>
    /// 指定のGameObjectを非アクティブにする
    /// </summary>
    /// <param name="path"></param>
    public void setActiveFalse( string path )
    {
        setObjectActive( path, false );
    }

    /// <summary>
    /// 指定のGameObjectを指定の状態にする
    /// </summary>
    /// <param name="path"></param>
    /// <param name="value"></param>
    static void setObjectActive( string path, bool value )
    {
        if( path == null )
        {
            return;
        }

        // GameObject.Find only returns active objects, so setActiveTrue cannot reach an object
        // that is currently inactive. A null path or no match does nothing.
        GameObject obj = UnityEngine.GameObject.Find( path );

        if( obj == null )
        {
            return;
        }

        obj.SetActive( value );
    }
}
