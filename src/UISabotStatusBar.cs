/*
 * Static front for a singleton status bar holding a header and footer. Awake caches both by child
 * name and hides the bar, so it stays hidden until Open or OpenOnlyHeader.
 */
using UnityEngine;

public class UISabotStatusBar : Singleton<UISabotStatusBar>
{
	UISabotOsHeader _Header;
	UISabotOsFooter _Footer;
	public static UISabotOsHeader Header { get { return Ins._Header; } }
	public static UISabotOsFooter Footer { get { return Ins._Footer; } }

	public static void Open()
	{
		Ins.gameObject.SetActive(true);
		Header.Open();
		Footer.Open();
	}

	public static void OpenOnlyHeader(string categoryName)
	{
		Ins.gameObject.SetActive(true);
		Header.OpenCategoryName(categoryName, true);
		Footer.Close();
	}

	public static void Close()
	{
		Ins.gameObject.SetActive(false);
	}

	void Awake()
	{
		_Header = this.GetDeepChildComponent<UISabotOsHeader>("OS_Header");
		_Footer = this.GetDeepChildComponent<UISabotOsFooter>("OS_Footer");

		Close();
	}
}
