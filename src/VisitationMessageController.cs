/*
 * Runs the visit-scene message window. SetText chooses one of three windows (his, player or
 * general) from the speaker name, converts the text through TextReplace and sends it to the back
 * log. Update then reveals the text over time, plays the cursor animation once the reveal is done,
 * and passes newly shown characters to lip sync for the his window. SetChoiceText fills two or
 * three choice buttons whose clicks go to VisitController. ReqViewOff closes every window after a
 * delay once the text has finished. Start must run before SetText or any button use, because it
 * builds the window wrappers and the choice list.
 */
#define DEFINE_RELEASE

using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VisitationMessageController : MonoBehaviour
{
	/// <summary>
	/// Characters revealed per second. VisitationSubMessageController also reads this value.
	/// </summary>
	static public float TextSpeed = 10.0f;

	private const int _MAX_CHOICE = 3;

	[HideInInspector]
	public bool IsDraw = false;

	public GameObject Arrow = null;

#region ウィンドウオブジェクト

	/// <summary>
	/// Wraps the pre_txt_&lt;target&gt; hierarchy, with its speaker and maintext children and their
	/// Name_&lt;target&gt; and Text_&lt;target&gt; labels. The constructor needs all of these
	/// objects to exist.
	/// </summary>
	[Serializable]
	public class WindowObjects
	{
		public GameObject Top = null;
		public GameObject NameTop = null;
		public Text NameText = null;
		public GameObject TextTop = null;
		public Text MainText = null;

        //表示する文字列
        public string ConvName;
        public string ConvText;

        //表示している文字数を保持
        int _DispNum;

        public WindowObjects(string target, Transform self)
		{
			Top = self.transform.FindChild(("pre_txt_" + target)).gameObject;
			NameTop = Top.transform.FindChild("speaker").gameObject;
			TextTop = Top.transform.FindChild("maintext").gameObject;
			
			NameText = NameTop.transform.FindChild("Name_" + target).GetComponent<Text>();
			MainText = TextTop.transform.FindChild("Text_" + target).GetComponent<Text>();
		}

        //指定文字数で表示テキストを更新
        public void SetMainText(int num)
        {
            // For a 12-character tag-free text, a num of 5 stores 5 and a num of 20 stores 12. The
            // displayed text is still cut using num as given.
            _DispNum = Mathf.Clamp(num, 0, ConvText.GetLengthWithoutTag());

            MainText.text = ConvText.GetTextUpToMiddle(num);
        }

        public int GetMainTextLength()
        {
            return _DispNum;
        }
	}
	
	public WindowObjects CurrentActiveWindow = null;
	public WindowObjects Window_General = null;
	public WindowObjects Window_His = null;
	public WindowObjects Window_Player = null;

#endregion

    [NonSerialized]
    public bool IsEnableArrow = false;

    [NonSerialized]
    public bool IsEnableTextTap = false;

#region 選択肢

    [Serializable]
	public class SelectUI
	{
        [NonSerialized]
        public int Index = 0;
        public GameObject Object = null;
        public Image Frame = null;
		public Text Text = null;
		public Button Button = null;
		
		/// <summary>
		/// Only switches whether the button accepts clicks. The choice is shown or hidden
		/// separately through Object.
		/// </summary>
		public void SetActive(bool value, VisitationMessageController self)
		{
            Button.interactable = value;
		}
	}
	
	public GameObject SelectObject = null;
	
	public List<SelectUI> Choice = new List<SelectUI>();
	
#endregion
	
	private string _Text = string.Empty;
	private string _Name = string.Empty;
	
	private float _ViewOffTimer = 0.0f;
	private float _TextCount = 0.0f;
	
	private bool _ViewNextArrow = false;
	
	[Header("選択肢の色")]
	[Header("リソース管理システムに移行予定")]
	public Color FrameOff = new Color();
	public Color FrameOn = new Color();
	public Color TextOff = new Color();
	public Color TextOn = new Color();
	
	[SerializeField]
	private bool _isHisMessage = false;

    /// <summary>
    /// Looks up a LipController on first use and caches it. While none exists, the property returns
    /// null and searches again on every access.
    /// </summary>
    public LipController lip
    {
        get
        {
            _lip = _lip ?? FindObjectOfType<LipController>();
            return  _lip;
        }
    }

    public bool isHisMessage()
    {
        if (CurrentActiveWindow == null) return false;
        if (Window_His == null) return false;
        return CurrentActiveWindow == Window_His;
    }

	private void Start()
	{
		Window_General  = new WindowObjects("general", this.transform);
		Window_His 		= new WindowObjects("his", this.transform);
		Window_Player	= new WindowObjects("player", this.transform);

		Arrow = base.transform.FindChild("pre_arrow").gameObject;
        _textCursor = Arrow.GetComponent<Animator>();

		SelectObject = base.transform.FindChild("pre_txt_select").gameObject;
		
		Choice = new List<SelectUI>();
		
		// The list is filled in reverse, so Choice[0] is bg_select02, Choice[1] is bg_select01 and
		// Choice[2] is bg_select00.
		for(int i = (_MAX_CHOICE-1); i >= 0; --i)
		{
			SelectUI item = new SelectUI();
			item.Object = SelectObject.transform.FindChild(("bg_select0" + i.ToString())).gameObject;
			item.Frame = item.Object.transform.FindChild("Image").GetComponent<Image>();
			item.Text = item.Object.transform.FindChild("Text_select").GetComponent<Text>();
			item.Button = item.Object.GetComponent<Button>();
			Choice.Add(item);
		}

		ButtonSetUp();
	}
	
	private void ButtonSetUp()
	{
		//現状はプレイヤーのメッセージしかタップ送りテキストエリアが無いことを想定
		SetTextAreaFunc(Window_Player.TextTop.transform);
		SetTextAreaFunc(Window_His.TextTop.transform);
		SetTextAreaFunc(Window_General.TextTop.transform);
		
		//選択肢
		for(int i = 0; i < Choice.Count; ++i)
		{
			// Listeners are cleared first so that running the setup again never registers a click
			// twice.
			Choice[i].Button.onClick.RemoveAllListeners();
			
			// Each delegate captures its own copy of the loop index. What is passed on is the
			// button's position in Choice, not its Index field, and GetChoice later maps one to
			// the other.
			int index = i;//クロージャ対策
			UnityEngine.Events.UnityAction act = 
				delegate() { Singleton<VisitController>.Ins.OnClickChoice(index); } ;
			
			Choice[i].Button.onClick.AddListener( act);
            
			//OnPointerDown
			GUIEvent guievent = Choice[i].Button.GetComponent<GUIEvent>();
			if(guievent != null)
			{
				//ダウン
				guievent.EventPointerDown.RemoveAllListeners();
				guievent.EventPointerDown.AddListener( Singleton<VisitController>.Ins.OnTapDown);	//リスナに登録
				
				//アップ
				guievent.EventPointerUp.RemoveAllListeners();
				guievent.EventPointerUp.AddListener( Singleton<VisitController>.Ins.OnTapUp);	//リスナに登録
			}
		}
		//矢印
		Button btn = Arrow.GetComponent<Button>();
		if(btn != null)
		{
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener( Singleton<VisitController>.Ins.OnClickTextWindow);
		}
		//OnPointerDown
		GUIEvent e = btn.GetComponent<GUIEvent>();
		if(e != null)
		{
			//ダウン
			e.EventPointerDown.RemoveAllListeners();
			e.EventPointerDown.AddListener( Singleton<VisitController>.Ins.OnTapDown);	//リスナに登録
			
			//アップ
			e.EventPointerUp.RemoveAllListeners();
			e.EventPointerUp.AddListener( Singleton<VisitController>.Ins.OnTapUp);	//リスナに登録
		}
	}
	
	/// <summary>
	/// Makes a text area clickable to advance the message, and wires pointer down and up to
	/// VisitController. It returns quietly when the area has no Button, or no GUIEvent for the down
	/// and up wiring.
	/// </summary>
	private void SetTextAreaFunc( Transform source)
	{
		Button btn = source.GetComponent<Button>();
		if(btn == null) return;
		
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener( Singleton<VisitController>.Ins.OnClickTextWindow);
		
		//OnPointerDown
		GUIEvent e = btn.GetComponent<GUIEvent>();
		if(e == null) return;
		
		//ダウン
		e.EventPointerDown.RemoveAllListeners();
		e.EventPointerDown.AddListener( Singleton<VisitController>.Ins.OnTapDown);	//リスナに登録
		
		//アップ
		e.EventPointerUp.RemoveAllListeners();
		e.EventPointerUp.AddListener( Singleton<VisitController>.Ins.OnTapUp);	//リスナに登録
	}
	
	private void Update()
	{
		// Nothing happens until SetText has chosen a window.
		if(CurrentActiveWindow == null) return;
		
		if(IsDraw)
		{
			//オフタイマー
			if(_ViewOffTimer > 0.0f && _ViewNextArrow)
			{
				_ViewOffTimer -= Time.deltaTime;
				
				if(_ViewOffTimer <= 0.0f)
				{
					_ViewOffTimer = 0.0f;
					_ViewNextArrow = false;
					
					IsDraw = false;
					
					ViewOff();
				}
			}
			//テキスト文字演出
			else
			{
                // The counter runs up to _Text.Length, which counts the characters of the
                // converted string including tags. With TextSpeed 10, a 25-character text takes
                // 2.5 s. On reaching the end it plays the Pressed cursor animation and marks the
                // text as done.
                if ((int)_TextCount < _Text.Length)
                {
                    _TextCount += TextSpeed * Time.deltaTime;

                    if ((int)_TextCount >= _Text.Length)
                    {
                        _TextCount = _Text.Length;
                        _textCursor.Play("Pressed", 0);
                        _ViewNextArrow = true;
                    }
                }
                else
                {
                    // Runs while the counter is already at the end, for example after
                    // ReqNextArrow. It sets the same end state again every frame.
                    _TextCount = _Text.Length;
                    _textCursor.Play("Pressed", 0);
                    _ViewNextArrow = true;
                }

                CurrentActiveWindow.SetMainText((int)_TextCount);

            }
            // Lip sync is sent only when the visible count has grown. oldtextcnt is reset by
            // SetText.
            if (oldtextcnt < (CurrentActiveWindow.GetMainTextLength()))
            {
                oldtextcnt = CurrentActiveWindow.GetMainTextLength();
                SendLastString();
            }
        }
	}


    /// <summary>
    /// The integer counter value that was last sent to lip sync, so the same character is not sent
    /// twice.
    /// </summary>
    int sendstring = 0;
    int oldtextcnt = 0;
    LipController _lip;

    /// <summary>
    /// テキストを表示
    /// </summary>
    private Animator _textCursor;
	/// <summary>
	/// Resets the lip-sync count even for empty text, but everything else needs non-empty text. An
	/// empty name reuses the last stored name. The names ハルト and アオイ go to the his window, player
	/// tags go to the player window, "none" uses the player window without its name header, and any
	/// other non-empty name uses the general window.
	/// </summary>
	public void SetText( string name, string text)
	{
        oldtextcnt = 0;

		if(text.Length > 0)
		{
			if( name.Length > 0)
			{
				_Name = name;
			}
			else
			{
				name = _Name;
			}
			
			// Hides all three windows first so only the chosen one appears. This also clears
			// IsEnableTextTap, which is set again a few lines below.
			ViewOff();
			
			this.IsDraw = true;
			this.IsEnableArrow = false;
			
			_ViewNextArrow = false;
			
			_ViewOffTimer = 0.0f;
			
			_TextCount = 0f;
			_Text = text;
	
			IsEnableTextTap = true;
			
			// The his-window names are matched against the raw name and shown without TextReplace
			// conversion.
			if( name == "ハルト" || name == "アオイ")
			{
				Window_His.Top.SetActive(true);
				Window_His.NameTop.SetActive(true);
				Window_His.TextTop.SetActive(true);

                Window_His.ConvName = name;
                Window_His.ConvText = TextReplace.ReplaceStr(text);
				Window_His.NameText.text = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
				
				CurrentActiveWindow = Window_His;
			}
			else if (TextReplace.IsPlayerTag(name))
			{
				Window_Player.Top.SetActive(true);
				Window_Player.NameTop.SetActive(true);
				Window_Player.TextTop.SetActive(true);

                Window_Player.ConvName = TextReplace.ReplaceStr(name);
                Window_Player.ConvText = TextReplace.ReplaceStr(text);
                Window_Player.NameText.text = Window_Player.ConvName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
				
				CurrentActiveWindow = Window_Player;
			}
			else if( name == "none")
			{
				Window_Player.Top.SetActive(true);
				Window_Player.NameTop.SetActive(false);
				Window_Player.TextTop.SetActive(true);

                Window_Player.ConvName = string.Empty;
                Window_Player.ConvText = TextReplace.ReplaceStr(text);
                Window_Player.NameText.text = Window_Player.ConvName;
				
				CurrentActiveWindow = Window_Player;
			}
			else if( name.Length > 0)
			{
				Window_General.Top.SetActive(true);
				Window_General.NameTop.SetActive(true);
				Window_General.TextTop.SetActive(true);

                Window_General.ConvName = TextReplace.ReplaceStr(name);
                Window_General.ConvText = TextReplace.ReplaceStr(text);
                Window_General.NameText.text = Window_General.ConvName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.npc_00));
				
				CurrentActiveWindow = Window_General;
			}
            if(CurrentActiveWindow != null) CurrentActiveWindow.MainText.text = string.Empty;
            // The reveal then measures the converted text rather than the raw argument.
            if(CurrentActiveWindow != null) _Text = CurrentActiveWindow.ConvText;
            //バックログに流し込み
            if(CurrentActiveWindow != null) Singleton<BackLogManager>.Ins.AddLog(CurrentActiveWindow.ConvName, CurrentActiveWindow.ConvText, name, true);  //検閲処理した後の文字列を送る

            Arrow.SetActive(true);

            // The cursor goes back to Normal; Update switches it to Pressed when the text ends.
            _textCursor.Play("Normal", 0);
		}
	}

    /// <summary>
    /// 選択肢のテキスト
    /// </summary>
    public void SetChoiceText(params string[] args)
	{
		// Only two or three choices are accepted; anything else logs an error and changes nothing.
		if( args.Length < 2 || args.Length > 3 )
		{
			Debug.LogError("選択肢の数は2か3です");
			return;
		}
		
		//サーチリストを初期化
		EndChoice();
		
		SelectObject.SetActive(true);
		
		_ViewOffTimer = 0.0f;
		
		IsEnableArrow = false;
		
		IsEnableTextTap = true;
		
		//ボタンサーチ
		switch(args.Length)
		{
			//リストの上詰め
			case 2:
				for(int i = 0; i < args.Length; ++i)
				{
                    // Two choices fill Choice[1] and Choice[2] (bg_select01 and bg_select00),
                    // leaving Choice[0] hidden. Index records which argument each one shows.
                    Choice[i + 1].Object.SetActive(true);
                    Choice[i + 1].Text.text = args[i];
                    Choice[i + 1].Index = i;
					Choice[i + 1].SetActive(true, this);
				}
				break;
			
			default:
				for(int i = 0; i < args.Length; ++i)
				{
					Choice[i].Object.SetActive(true);
					Choice[i].Text.text = args[i];
                    Choice[i].Index = i;
					Choice[i].SetActive(true, this);
				}
				break;
		}
	}
	
    /// <summary>
    /// 選択肢のテキスト
    /// </summary>
    public void SetChoiceText( string[] args, bool[] flags)
	{
		if(args.Length < 2 || args.Length > 3)
		{
			Debug.LogError("選択肢の数は2か3です");
			return;
		}
		
		if(args.Length != flags.Length)
		{
			Debug.LogError("引数の配列数が一致しません");
			return;
		}
		
		EndChoice();
		
		SelectObject.SetActive(true);
		
		_ViewOffTimer = 0.0f;
		
		IsEnableArrow = false;
		
		IsEnableTextTap = true;
		
		switch(args.Length)
		{
			//リストの上詰め
			case 2:	
				for(int i = 0; i < args.Length; ++i)
				{
                    Choice[i + 1].Object.SetActive(true);
                    Choice[i + 1].Text.text = args[i];
                    Choice[i + 1].Index = i;
					Choice[i + 1].SetActive(flags[i], this);
				}
				break;
			
			case 3:
				for(int i = 0; i < args.Length; ++i)
				{
					Choice[i].Object.SetActive(true);
					Choice[i].Text.text = args[i];
                    Choice[i].Index = i;
					Choice[i].SetActive(flags[i], this);
				}
				break;
		}
	}
	/// <summary>
	/// Hides the choice root and all three entries; the 3 matches _MAX_CHOICE. Input is then
	/// switched back to enabled.
	/// </summary>
	public void EndChoice()
	{
		//サーチリストを初期化
		SelectObject.SetActive(false);
		
		for( int i=0; i<3; ++i)
		{
			//リストの初期化
			Choice[i].Object.SetActive(false);
		}
        RestoreInputState();
	}

    /// <summary>
    /// Maps a position in Choice back to the argument index. With two choices, GetChoice(2) returns
    /// 1, the second argument.
    /// </summary>
    public int GetChoice( int index)
    {
        return Choice[index].Index;
	}
	
	
	/// <summary>
	/// 全てのウィンドウを閉じる
	/// </summary>
	public void ReqViewOff( float sec = 0.5f)
	{
		IsEnableTextTap = false;
		_ViewNextArrow = false;
		
		_ViewOffTimer = sec;
	}
	/// <summary>
	/// 矢印のリクエストオン
	/// </summary>
	public void ReqNextArrow()
	{
		_textCursor.Play("Pressed", 0);

		//演出スキップ
		_ViewNextArrow = true;
		_TextCount = _Text.Length;
	}
	
	/// <summary>
	/// テキストの描画が完了したかどうか
	/// </summary>
	/// <returns>The text end.</returns>
	public bool IsTextEnd()
	{
		return _ViewNextArrow;
	}
	
	/// <summary>
	/// ウィンドウを完全に閉じる
	/// </summary>
	private void ViewOff()
	{
		IsEnableTextTap = false;
		
		Arrow.SetActive(false);
		
		Window_General.Top.SetActive(false);
		Window_General.NameTop.SetActive(false);
		Window_General.TextTop.SetActive(false);
		
		Window_His.Top.SetActive(false);
		Window_His.NameTop.SetActive(false);
		Window_His.TextTop.SetActive(false);
		
		Window_Player.Top.SetActive(false);
		Window_Player.NameTop.SetActive(false);
		Window_Player.TextTop.SetActive(false);

        RestoreInputState();
    }

    /// <summary>
    /// Asks InputManager for the Enable state unless that state is already requested.
    /// </summary>
    private void RestoreInputState()
    {
        if (InputManager.ReqState != InputManager.State.Enable)
        {
            InputManager.ReqState = InputManager.State.Enable;
        }
    }

    /// <summary>
    /// Each guard must pass: a current window with text, at least one character revealed, the his
    /// window in use, a counter value not sent before, and a LipController present. Only the last
    /// visible character is sent; for example, visible こんにち sends ち.
    /// </summary>
    public void SendLastString()
    {
        if (CurrentActiveWindow == null) return;
        if (!CurrentActiveWindow.MainText.text.HasValue()) return;
        if (_TextCount < 1) return;              //セリフ１文字以降に発動したい
        if (!isHisMessage()) return;             //3Dキャラ以外なら処理しない  
        if (sendstring == (int)_TextCount) return;
        if (lip == null) return; //リップオブジェクトがなければ処理しない

        sendstring = (int)_TextCount;

        lip.ReceiveVowelsForText(CurrentActiveWindow.MainText.text.SubStringLast(1)); //テキストから母音判定 
    }

}
