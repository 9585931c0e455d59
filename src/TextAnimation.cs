using UnityEngine;
using System;

/// <summary>
/// Shows each string of the list in turn, switching every Interval seconds.
/// </summary>
public class TextAnimation : MonoBehaviour {

	/// <summary>
	/// 更新を行なう秒間隔
	/// </summary>
	[Header("切り替える間隔(秒)")]
	public float Interval = 1.0f;  

	/// <summary>
	/// 表示内容
	/// </summary>
	[Header("表示する文字列")]  
	public string[] stringList;

	/// <summary>
	/// テキスト内容を変えるText
	/// </summary>  
	private UnityEngine.UI.Text _textComp;  

	/// <summary>
	/// 累積時間格納のための変数
	/// </summary>  
	private float	_timeCount;  

	/// <summary>
	/// 表示文字列の配列番号を指定
	/// </summary>  
	private int		_animCount;  

	private void Start()
	{
		_textComp	= GetComponent<UnityEngine.UI.Text>();		// Textコンポーネントが付いているGameObjectのGetComponentをする

		if(_textComp == null) 
		{
			throw new Exception("Textコンポーネントが無いよ");
		}

		// An empty list throws here, before any text is set.
		_textComp.text = stringList[_animCount];  // 最初の文字列を格納
	}

	/// <summary>
	/// 次の表示に更新する
	/// </summary>
	private void setString()
	{
		if(stringList.Length < _animCount)
		{
			return;
		}
		_textComp.text = stringList[_animCount];  // 該当の文字列を格納
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update ()
	{
		_timeCount += Time.deltaTime;  // 前回のUpdateからの経過時間を加算

		if(_timeCount > Interval)  // 経過時間が任意の間隔を超えたかどうか
		{
			// Subtracting the interval keeps any leftover time, so the switch rhythm does not
			// drift.
			_timeCount -= Interval;  // 経過時間を初期化して

			// Wraps back to the first string after the last.
			if(++_animCount >= stringList.Length)  // 任意の文字列の配列番号を更新し、配列最大数を超えているかを判定
			{
				_animCount = 0;  // 何かしらの初期化
			}

			setString();
		}
	}
}
