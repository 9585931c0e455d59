/*
 * Serializable container of VowelData records, each a voice name with its vowel strings; Add and
 * Clear create the Data list on demand, so both work even when Data is null.
 */
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

[System.Serializable]
public class VowelDataSet 
{
    //全体
    public List<VowelData> Data;



    // add
    public void Add( VowelData data )
    {
        //新規作成
        if (Data != null)
        {
            Data.Add(data);
        }
        else
        {
            Data = new List<VowelData>();
            Data.Add(data);
        }
    }
    /// <summary>
    /// Leaves an empty list rather than null, so callers can iterate Data afterwards.
    /// </summary>
    public void Clear( )
    {
        //新規作成
        if ( Data != null )
        {
            Data.Clear();
        }
        else
        {
            Data = new List<VowelData>();
        }
    }

}

//データ
[System.Serializable]
public class VowelData
{
    //名前
    public string voice_name;

    //各母音
    public  string[] vowels;
}
