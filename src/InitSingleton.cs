/*
 * Base for singletons that register with InGameInitializer on Start and leave it on destroy, so
 * their OnTriggerInitialize override runs during in-game initialization. It also parses
 * comma-separated data files into typed lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;



/// <summary>
/// 初期化時初だけとかに呼びたいSingletonはこれを使う
/// </summary>
public class InitSingleton<T> : Singleton<T>, IInitializer where T : InitSingleton<T>
{
    protected virtual void Start()
    {
        InGameInitializer.Entry(this);
    }


    protected virtual void OnDestroy()
    {
        InGameInitializer.Exit(this);
    }

    public virtual void OnTriggerInitialize()
    {

    }
    
    /// <summary>
    /// Reads the first line as a header and keeps the indexes of its non-empty columns. Each later
    /// line is split on commas, and the fields at those indexes, in order, go to readFunc: header
    /// "id,,name" and row "1,x,Bob" give ["1","Bob"]. Each row needs fields up to the highest kept
    /// index.
    /// </summary>
    protected List<U> CreateDataListFromDat<U>(string dataPath, Func<List<string>, U> readFunc)
    {
        List<U> rt = new List<U>();

        Stream stream = TextAssetUtility.OpenStream(dataPath);

        using (StreamReader reader = new StreamReader(stream))
        {


            rt.Clear();
            string line = reader.ReadLine(); // 一行ずつ読み込み
                                             //ヘッダの名前一覧
            string[] header = line.Split(','); // ,区切りでいったん変数に読み込んでいく

            //ヘッダのヌルかどうか一覧
            List<int> headFlag = new List<int>();
            for (int i = 0; i < header.Length; i++)
            {
                if (header[i] != string.Empty)
                {
                    //ヌルであればカウントしない
                    headFlag.Add(i);
                }
            }


            while (reader.EndOfStream == false)
            {

                line = reader.ReadLine();                //一行読み取って ※次も同じ
                string[] dataArray = line.Split(',');     //コンマごとに抽出

                //コンマごとに区切った１行文のデータリストを作る
                List<string> list = new List<string>();
                for (int i = 0; i < headFlag.Count; i++)
                {
                    int headerIndex = headFlag[i];
                    list.Add(dataArray[headerIndex]);
                }

                U obj = readFunc(list);

                rt.Add(obj);                    //リストに格納                    
            }
        }

        return rt;
    }
}
