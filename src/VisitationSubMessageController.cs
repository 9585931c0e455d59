/*
 * Shows a typewriter-style sub-message in the Text under pre_txt_sub, revealed at
 * VisitationMessageController.TextSpeed. SetText resets the reveal, sizes RectText from the
 * longest line and shows the object. Update reveals more characters each frame while IsActive is
 * set, and ReqViewOff hides the object.
 */
#define DEFINE_RELEASE

using UnityEngine;

using UnityEngine.UI;

public class VisitationSubMessageController : MonoBehaviour
{
	[HideInInspector]
	public bool IsActive = false;

	public GameObject TextObject = null;
	public Text Text = null;

	private float _TextCount = 0.0f;

	[System.NonSerialized]
	public Rect RectText = new Rect(360,280,250,50);

	private string _Text = string.Empty;

	private int _FontSize = 15;

	private void Start()
	{
		// Start raises the font size to 36, and SetText uses it to size the frame width.
		_FontSize = 36;

		TextObject = base.transform.FindChild("pre_txt_sub").gameObject;
		Text = TextObject.GetComponentInChildren<Text>();
		
		UpdatePos();
	}
	
	private void Update()
	{
		if(IsActive)
		{
			UpdatePos();
			
			_TextCount += VisitationMessageController.TextSpeed* Time.deltaTime;
			
			int len = (int) _TextCount;
			
			// Clamping keeps the Substring call below inside the string.
			if( len > _Text.Length)
			{
				_TextCount = _Text.Length;
			}
			
			string UpDate = _Text.Substring( 0, (int) _TextCount);
			Text.text = UpDate;
		}
	}
	
	public void OnGUI()
	{
	}
	
	/// <summary>
	/// サブテキストの表示位置を調整
	/// </summary>
	private void UpdatePos()
	{
	}
	
	public void SetText( string text)
	{
		if( text.Length <= 0) return;
		
		this.IsActive = true;
		
		_TextCount = 0;
		
		//直接記入の際は
		//以下のように記述
		_Text = string.Format( "{0}", text);
		
		string [] Lines = text.Split('\n');
		
		int LongTextNum = 0;
		
		foreach(string l in Lines)
		{
			if( l.Length > LongTextNum)
			{
				LongTextNum = l.Length;
			}
		}
		
		//枠線を調整
		RectText.width = (LongTextNum + 2 ) * _FontSize;
		RectText.height = Lines.Length * 25;
		
		TextObject.SetActive(true);
		Text.text = string.Empty;
	}
	
	public void ReqViewOff()
	{
		IsActive = false;
		TextObject.SetActive(false);
	}
}
