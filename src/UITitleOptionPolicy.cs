/*
 * Loads three policy data files in Awake and writes each one's first entry into the Text under the
 * matching child panel, then sets that panel's scrollbar. setupPolicyText has to run before the
 * setPolicyText calls, because they read the lists it fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITitleOptionPolicy : InitSingleton<UITitleOptionPolicy>
{
	private List<string> _userPolicy;
	private List<string> _tokutei;
	private List<string> _rights;
	void Awake()
	{
		setupPolicyText();
		setPolicyText("UserPolicy", _userPolicy);
		setPolicyText("Tokutei"	  , _tokutei    );
		setPolicyText("Rights"    , _rights    );
	}

	// Use this for initialization
	protected override void Start ()
	{

	}

	void setupPolicyText()
	{
		string path = "Data/40Policy/Policy_";

		string userPolicyPath	 = path + "UserPolicy";
		// The Tokutei panel is filled from the TokuteiAndroid data file.
		string tokuteiPath		 = path + "TokuteiAndroid";
		string rightsPath		 = path + "Rights";

		System.Func<List<string>, string> genFunc = new System.Func<List<string>, string>(values =>
		{
			// Each row is reduced to its first value.
			return values[0];
		});
		_userPolicy = this.CreateDataListFromDat(userPolicyPath	 , genFunc);
		_tokutei	= this.CreateDataListFromDat(tokuteiPath		 , genFunc);
		_rights		= this.CreateDataListFromDat(rightsPath		 , genFunc);

	}

	void setPolicyText(string path,List<string> Content)
	{
		Text text				= this.GetDeepChildComponent<Text>(path+"/TextContent/Text");
		// A panel without the expected Text child is skipped, and its scrollbar is left as it is.
		if(text == null) return;
		// Only the first list entry is shown, wrapped in /n markers before being passed through
		// TextReplace.ReplaceStr.
		text.text = TextReplace.ReplaceStr("/n" + Content[0] + "/n");

		Scrollbar scrollbar		= this.GetDeepChildComponent<Scrollbar>(path + "/TextContent/Scrollbar");
		if(scrollbar == null) return;
		scrollbar.value			= 1.0f;
		scrollbar.value			= 0.99999f;
	}
}
