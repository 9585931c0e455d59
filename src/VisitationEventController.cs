/*
 * Draws a typewriter-style text box with immediate-mode GUI. SetText stores the text and starts
 * drawing. Update advances a fractional character counter at TextSpeed characters per second, and
 * OnGUI draws the box with the prefix revealed so far. IsFinished reports when the whole text is
 * visible, and ForceFinished jumps straight there.
 */
#define DEFINE_RELEASE

using UnityEngine;

public class VisitationEventController : MonoBehaviour
{
	[HideInInspector]
	public bool IsDraw = false;

	private float _TextCount = 0.0f;
	private string _Text = string.Empty;

	public static float TextSpeed = 5.0f;

	private void Start()
	{
	}
	
	private void Update()
	{
		if(IsDraw)
		{
			_TextCount+= TextSpeed * Time.deltaTime;
			
			// Clamps the counter so the Substring call in OnGUI never runs past the end. For
			// example, with TextSpeed 5, after 0.5 s the counter is 2.5 and two characters show.
			if((int)_TextCount > _Text.Length)
			{
				_TextCount = _Text.Length;
			}
		}
	}
	
	public void OnGUI()
	{
		if(IsDraw)
		{
			GUI.depth = 3;
			// The box is inset 10 px from the left and right edges. It spans from y 150 down to
			// 150 px above the bottom of the screen.
			Rect RectText = new Rect(10,150,Screen.width -20 ,Screen.height-300);
			
			GUI.Box( RectText, string.Empty);
			
			string DrawText = _Text.Substring( 0, (int) _TextCount);
			
			GUIStyle g = new GUIStyle();
			g.fontSize = 20;
			g.normal.textColor = Color.white;
			GUI.Label( RectText, DrawText ,g);
		}
	}
	
	public void SetText( string text)
	{
		// An empty string is ignored, so the previous text and the drawing state stay as they
		// were.
		if(text.Length > 0)
		{
			this.IsDraw = true;
			
			_TextCount = 0;
			_Text = text;
		}
	}
	
	public void ReqViewOff()
	{
		this.IsDraw = false;
	}
	
	public bool IsFinished()
	{
		return (int)_TextCount >= _Text.Length;
	}
	
	public void ForceFinished()
	{
		_TextCount = _Text.Length;
	}
}
