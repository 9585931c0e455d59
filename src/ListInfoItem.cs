/*
 * Base for list rows: Start wires the child Button's click to the subclass's Decide, and the setup
 * helpers write colour, icon, name and info into named children, keeping name and info for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
public abstract class ListInfoItem: MonoBehaviour
{

	protected Button _button;
	protected string _name;
	protected string info;
	protected virtual void Start()
	{
		_button = transform.FindChild("Button").GetComponent<Button>();
		// Wired in Start, so subclasses overriding Start must call the base to keep clicks
		// working.
		_button.onClick.AddListener(()=>Decide());
	}

	public abstract void Decide();

	protected void setupPriColor(Color color)
	{
		transform.FindChild("priorityImage").GetComponent<Image>().color = color;
	}

	protected void setupIcon(Sprite sprite)
	{
		transform.FindChild("ButtonIcon").GetComponent<Image>().sprite = sprite;
	}

	protected void setupName(string name)
	{
		transform.FindChild("Text00").GetComponent<Text>().text = name;
		_name = name;
	}

	protected void setupInfo(string text)
	{
		transform.FindChild("Text01").GetComponent<Text>().text = text;
		info = text;
	}
}
