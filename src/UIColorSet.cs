/*
 * Colours every Graphic component on this object with the colour that ColorMan returns for
 * ColorID. It does this at Start, from the inspector button, and, when isUpdateChange is set,
 * whenever ColorID differs from the last value applied.
 */
using UnityEngine;

public class UIColorSet : MonoBehaviour {

	[Header("設定する色定義")]
	public ColorDefine.Define	ColorID;
	[Header("動的に変更するか")]
	public bool					isUpdateChange = false;	
	
	[Button( "SetColor", "色セット" )]
	public int _dummy;

	ColorDefine.Define		_old;
	
	// Use this for initialization
	void Start ()
	{
		SetColor();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( isUpdateChange )		// 動的に色定義の変更フラグが立ってる人
		{
			if( ColorID != _old )	// 定義を名前が変わってる場合
			{
				SetColor();
			}
		}
	}

	public void SetColor()
	{
		Color color = ColorMan.GetColor( ColorID );

		Component[] ary = GetComponents( typeof( UnityEngine.UI.Graphic ) );	// UIの物を取得

		// 取得した物に対して色付け
		foreach( UnityEngine.UI.Graphic com in ary )
		{
			com.color = color;
		}

		// Recording the value applied stops Update from repainting every frame.
		_old = ColorID;
	}
}
