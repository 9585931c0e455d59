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

        // GameObject.Find only returns active objects, so it looks up the path's first name
        // alone (with its leading '/', if any), and Transform.Find, which also finds inactive
        // children, the rest beneath it. A null path or no match does nothing.
        int slash = path.IndexOf( '/', path.StartsWith( "/" ) ? 1 : 0 );
        GameObject obj = UnityEngine.GameObject.Find( slash < 0 ? path : path.Substring( 0, slash ) );
        if( obj != null && slash >= 0 )
        {
            Transform child = obj.transform.Find( path.Substring( slash + 1 ) );
            obj = child != null ? child.gameObject : null;
        }

        if( obj == null )
        {
            return;
        }

        obj.SetActive( value );
    }
}
