/*
 * Loads every Sprite at an asset bundle path into a dictionary keyed by sprite name. Callers can
 * then look sprites up by name until Dispose is called.
 */
using System.Collections.Generic;
using UnityEngine;
using AB;

public class SpriteLoader
{
	Dictionary<string, Sprite> m_dic = new Dictionary<string, Sprite>();

	public SpriteLoader()
	{

	}

	public int Load(string path)
    {
        Object[] asset = AssetBundleManager.LoadAllAsset<Sprite>(path);
        if (asset == null || asset.Length == 0) return -1;

        int i;
        int end = asset.Length;
        for (i = 0; i < end; i++)
        {
			Debug.Log("Add : " + asset[i]);
            // A duplicate name overwrites the earlier entry, so the count that Load returns can
            // exceed the number of dictionary entries.
            m_dic[asset[i].name] = asset[i] as Sprite;
        }

        return end;
    }
	
	public Sprite GetSprite(string name)
	{
		if (m_dic.ContainsKey(name) == false)
		{
			return null;
		}

		return m_dic[name];
	}

    public void Dispose()
    {
		m_dic.Clear();
        // After Dispose, any call to Load or GetSprite throws NullReferenceException.
        m_dic = null;
    }
}
