/*
 * Drives mouth shapes on layer 3 of the face animator, either from displayed text or from
 * VoiceSync vowel updates. Start subscribes ReceiveMotion to VSync.OnTalkUpdate, and the text path
 * returns early whenever VSync is active, so voice takes precedence. Both paths build a motion
 * name from LipSyncMotID (default l00) and a vowel, then cross-fade to it.
 */
using UnityEngine;

public class LipController : MonoBehaviour
{
	public bool outputDebugLog;

	[HeaderAttribute("リップシンクをする文字間隔")]
	public int Lipcnt = 1;

	[SerializeField]
	private bool _LipEnable;

	[DisableAttribute]
	public string LipSyncPattern;

	[DisableAttribute]
	public int LipSyncIndex;

	[DisableAttribute]
	public string LipSyncMotID = "l00";

	private VoiceSync _VSync;

	private VisitationMessageController _Message;

	private AnimatorGroup _Animator;

	private bool IsNoSkipMotion;

	private int Textcnt;

	[HeaderAttribute("疑似リップシンクの補完割合(0~100)")]
	public float Manual_SkipLipHokanPercent = 50f;

	[HeaderAttribute("リップシンクの補完割合(0~100)")]
	public float VoiceSync_SkipLipHokanPercent = 50f;

	private bool _FirstMotionSet = true;

	public bool LipEnable
	{
		get
		{
			return _LipEnable;
		}
		set
		{
			_LipEnable = value;
		}
	}

	/// <summary>
	/// Looked up in the scene on first access and cached once found.
	/// </summary>
	public VoiceSync VSync
	{
		get
		{
			_VSync = _VSync ?? Object.FindObjectOfType<VoiceSync>();
			return _VSync;
		}
	}

	public VisitationMessageController Message
	{
		get
		{
			_Message = _Message ?? Object.FindObjectOfType<VisitationMessageController>();
			return _Message;
		}
	}

	private void Start()
	{
		_Animator = base.transform.GetComponent<AnimatorGroup>();
		VSync.OnTalkUpdate += ReceiveMotion;
	}

	public void ReceiveVowelsForText(string Vowel)
	{
		if (VSync.isActive)
		{
			return;
		}
		if (!LipEnable)
		{
			return;
		}
		if (LipSyncPattern.Length == 0)
		{
			return;
		}
		// Punctuation, empty strings, newlines and small kana do not advance the lip pattern.
		bool isSkipChar = false;
		string vowel = Vowel;
		if (vowel != null && ((vowel == string.Empty || vowel == "\n" || vowel == "…" || vowel == "。" || vowel == "、" || vowel == "？" || vowel == "！" || vowel == "?" || vowel == "!") || (vowel == "ぁ" || vowel == "ぃ" || vowel == "ぅ" || vowel == "ぇ" || vowel == "ぉ" || vowel == "っ" || vowel == "ゃ" || vowel == "ゅ" || vowel == "ょ") || (vowel == "ァ" || vowel == "ィ" || vowel == "ゥ" || vowel == "ェ" || vowel == "ォ" || vowel == "ッ" || vowel == "ャ" || vowel == "ュ" || vowel == "ョ")))
		{
			isSkipChar = true;
		}
		if (isSkipChar)
		{
			return;
		}
		// Only every Lipcnt-th counted character animates. With Lipcnt 2, Textcnt goes 1, 0, 1, 0,
		// so every second character moves the mouth.
		Textcnt = ++Textcnt % Lipcnt;
		if (Textcnt != 0)
		{
			return;
		}
		// Converts the percent to seconds, so 50 gives a 0.5 blend. If the current mouth state has
		// run past its end (normalizedTime over 1), the blend becomes 0 and the new shape snaps
		// in.
		float blendTime = Manual_SkipLipHokanPercent * 0.01f;
		AnimatorStateInfo currentAnimatorStateInfo = _Animator.FaceAnimator.GetCurrentAnimatorStateInfo(3);
		_FirstMotionSet = false;
		if (currentAnimatorStateInfo.normalizedTime > 1f)
		{
			_FirstMotionSet = true;
		}
		if (_FirstMotionSet)
		{
			_FirstMotionSet = false;
			blendTime = 0f;
		}
		if (LipSyncPattern.Length <= 0)
		{
			return;
		}
		// Cycles through LipSyncPattern with a pre-increment, so from index 0 with pattern aiu the
		// first character used is i.
		LipSyncIndex = ++LipSyncIndex % LipSyncPattern.Length;
		string face = StringExtensions.HasValue(LipSyncMotID) ? LipSyncMotID : "l00";
		string motionName = getMotionName(1, face, LipSyncPattern[LipSyncIndex].ToString());
		_Animator.CrossFade(motionName, blendTime, 3);
	}

	/// <summary>
	/// Maps a vowel given as kana or a roman letter to 1 through 5; any other string gives -1.
	/// </summary>
	private int CovertVowelString(string vowel)
	{
		int result = -1;
		switch (vowel)
		{
			case "あ":
			case "a":
				result = 1;
				break;
			case "い":
			case "i":
				result = 2;
				break;
			case "う":
			case "u":
				result = 3;
				break;
			case "え":
			case "e":
				result = 4;
				break;
			case "お":
			case "o":
				result = 5;
				break;
		}
		return result;
	}

	/// <summary>
	/// For example, (1, l00, a) gives hm001_l001, and an unknown vowel gives hm001_l00-1.
	/// </summary>
	private string getMotionName(int charaname, string face, string vowel)
	{
		return "hm00" + charaname + "_" + face + CovertVowelString(vowel);
	}

	/// <summary>
	/// Voice path: empty vowels are ignored, and the blend is a fixed 0.3 whatever the mouth state.
	/// </summary>
	private void ReceiveMotion(string vowel)
	{
		if (vowel == string.Empty)
		{
			return;
		}
		AnimatorStateInfo currentAnimatorStateInfo = _Animator.FaceAnimator.GetCurrentAnimatorStateInfo(3);
		if (outputDebugLog)
		{
			Debug.Log(currentAnimatorStateInfo.normalizedTime.ToString().Lime());
		}
		_FirstMotionSet = false;
		if (currentAnimatorStateInfo.normalizedTime > 1f)
		{
			_FirstMotionSet = true;
		}
		if (_FirstMotionSet)
		{
			_FirstMotionSet = false;
		}
		string face = StringExtensions.HasValue(LipSyncMotID) ? LipSyncMotID : "l00";
		string motionName = getMotionName(1, face, vowel);
		_Animator.CrossFade(motionName, 0.3f, 3, 0.5f);
	}
}
