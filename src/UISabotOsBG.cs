/*
 * At start, clones each configured source object Num times as children of this object and resets
 * each clone's local scale to one. Entries with no source are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UISabotOsBg : UIMonoBehaviour
{
	[System.Serializable]
	public class UISabotOsBgCopyData
	{
		[SerializeField] public GameObject Source;
		/// <summary>
		/// A zero or negative Num creates no copies.
		/// </summary>
		[SerializeField] public int Num = 5;
	}
	[SerializeField] public List<UISabotOsBgCopyData> _setting = new List<UISabotOsBgCopyData>();

	void Start()
	{
		foreach (UISabotOsBgCopyData data in _setting)
		{
			// データが設定されていない場合次の要素の確認へ
			if (data.Source == null) { continue; }

			// 指定数分オブジェクトを生成する
			for (int i = 0; i < data.Num; i++)
			{
				// 生成
				GameObject _Object = Instantiate(data.Source) as GameObject;

				// 親に設定
				_Object.transform.SetParent(transform);

				// ローカルスケールを調整
				_Object.transform.localScale = new Vector3(1f,1f,1f);
			}
		}
	}

}
