/*
 * Reads a comma-separated data file into a list of rows for singleton data tables. The header line
 * decides which columns are kept, and every later line is cut down to those columns and turned
 * into one item by the caller's readFunc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

/// <summary>
/// Excel読み込み処理
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonExcel<T> : Singleton<T> where T : Singleton<T>
{
	protected List<U> CreateDataListFromDat<U>(string dataPath, Func<List<string>, U> readFunc)
	{
		List<U> tables = new List<U>();
		Stream ss = TextAssetUtility.OpenStream(dataPath);

		using (var sr = new StreamReader(ss))
		{
			tables.Clear();
			string dataStr = sr.ReadLine();
			// Only columns with a non-empty header are kept; for example, the header "id,,name"
			// keeps columns 0 and 2.
			string[] itemTable = dataStr.Split(new char[] { ',' });
			List<int> useIndexList = new List<int>();
			for (int i = 0; i < itemTable.Length; i++)
			{
				if (itemTable[i] != string.Empty)
				{
					useIndexList.Add(i);
				}
			}

			while (!sr.EndOfStream)
			{
				string str = sr.ReadLine();
				// Fields are split on every comma; the row "1,x,foo" with the header above becomes
				// ["1","foo"].
				string[] splitTable = str.Split(new char[] { ',' });
				List<string> reData = new List<string>();

				for (int i = 0; i < useIndexList.Count; i++)
				{
					int index = useIndexList[i];
					// A row with fewer fields than the highest kept column index throws here.
					reData.Add(splitTable[index]);
				}

				// readFunc receives the fields in column order and its result is added as is.
				U data = readFunc.Invoke(reData);
				tables.Add(data);
			}
		}
		return tables;
	}
}
