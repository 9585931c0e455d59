using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class VisitMan : Singleton<VisitMan>
{
	public enum DASuccessUIType
	{
		None,
		Success,
	}

	public enum SubInputType
	{
		Both,
		Tap,
		None,
	}

	public enum CameraType
	{
		None,
		A,
		B,
	}

	public enum EventCommand
	{
		None,
		Motion,
		BranchAuto,
		BranchSelect,
		BranchLoop,
		BranchLoop2,
		BranchFixed,
		BranchTarget,
		BranchLoopEnd,
		JumpJunction,
		BGM,
		SE,
		Effect,
		UI,
		FadeInB,
		FadeOutB,
		FadeOutBText,
		FadeInW,
		FadeOutW,
		FadeOutEye,
		FadeInEye,
		Wait,
		Event,
		StartExtend,
		EventStill,
		End,
		Max,
	}

	public enum ModelDispCommand
	{
		On,
		Off,
		None,
	}

	public enum CommandEndTerm
	{
		Blank,
		None,
		MotionEnd,
		Tap,
		FadeEnd,
		DispEnd,
		SoundStart,
		NoSkipMotionEnd,
	}

	[Serializable]
	public struct VisitCommandData
	{
		public string ID;

		public string SpeakerName;

		public string Text;

		public bool IsTextDisp;

		public EventCommand Command;

		public string BodyMotID;

		public string BodyTexBaseID;

		public string BodyTexSecondID;

		public float[] BodyTexBlendTiming;

		public string FaceMotID;

		public string FaceTexBaseID;

		public string FaceTexSecondID;

		public float[] FaceTexBlendTiming;

		public string FaceEyeTexID;

		public string FaceEyeAnimeNum;

		public string LipMotSetID;

		public string LipMotVowel;

		public bool VoiceIsOnPart;

		public string[] VoiceIDs;

		public bool IsOnRimOutline;

		public string PartsID;

		public ModelDispCommand PartsDispCommand;

		public bool IsCanMotSkip;

		public float MotSkipInterp;

		public CommandEndTerm EndTermCommand;

		public string BranchDirectID;

		public MainSystem.Persona3Kan Branch3Kan;

		public MainSystem.PersonaAction BranchAction;

		public string BranchPlayerFlagID;

		public MainSystem.Persona2Kou Branch2Kou;

		public MainSystem.PersonaJung BranchJung;

		public string[] BranchPassedID;

		public string BranchMonitorID;

		public MainSystem.EndingPoint BranchEndingPoint;

		public bool BranchIsExtendChargeInput;

		public bool BranchIsExtendCharge;

		public string BranchSPTerm;

		public string TargetBranchID;

		public string TargetJunctionID;

		public MainSystem.Persona3Kan Accumu3Kan;

		public MainSystem.PersonaAction AccumuAction;

		public string AccumuPlayerFlagID;

		public MainSystem.EndingPoint AccumuEndingPoint;

		public MainSystem.Persona2Type Accumu2Type;

		public MainSystem.Persona2Kou Accumu2Kou;

		public bool IsCanSubInput;

		public SubInputType SubInputType;

		public CameraType CameraType;

		public string CameraName;

		public int SEID;

		public int BGMID;

		public string UIID;

		public DASuccessUIType DASuccessUIType;

		public string EventImageID;

		public string EffectType;

		public int EffectLoopNum;

		public float GenericTime;

		/// <summary>
		/// This reports whether any condition column was filled. BranchPassedID, BranchMonitorID
		/// and BranchSPTerm are not checked here, so a row that sets only those returns false. An
		/// extend-charge input counts even when its value is false.
		/// </summary>
		public bool IsExistBranchTerm()
		{
			if (BranchIsExtendChargeInput)
			{
				return true;
			}
			if (Branch3Kan != MainSystem.Persona3Kan.None)
			{
				return true;
			}
			if (BranchAction != MainSystem.PersonaAction.None)
			{
				return true;
			}
			if (StringExtensions.HasValue(BranchPlayerFlagID))
			{
				return true;
			}
			if (Branch2Kou != MainSystem.Persona2Kou.None)
			{
				return true;
			}
			if (BranchJung != MainSystem.PersonaJung.None)
			{
				return true;
			}
			if (BranchEndingPoint != MainSystem.EndingPoint.None)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// -1 is the value that marks an unset interpolation or time after loading.
	/// </summary>
	public const float ErrorNumHokan = -1f;

	public const float ErrorNumTime = -1f;

	public List<int> LogList { get; private set; }

	public List<VisitCommandData> CommandList;

	public VisitTableMan.VisitTableData CurrentTableData;

	/// <summary>
	/// Extra instances destroy themselves before the lists are created, so only the surviving
	/// singleton owns CommandList and LogList.
	/// </summary>
	public void Awake()
	{
		if (this != Singleton<VisitMan>.Ins)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		CommandList = new List<VisitCommandData>();
		LogList = new List<int>();
	}

	/// <summary>
	/// Loading happens in Start, after Awake has created the lists. Rows are appended and never
	/// cleared, so a second call would duplicate the commands.
	/// </summary>
	private void Start()
	{
		EventLoad();
	}

	/// <summary>
	/// Only indices below CommandList.Count are recorded. Repeated indices are stored again, so the
	/// log can list the same line more than once.
	/// </summary>
	public void SaveLog(int index)
	{
		if (CommandList.Count <= index)
		{
			return;
		}
		LogList.Add(index);
	}

	/// <summary>
	/// The index here is a position in LogList, not a command index. For example, if LogList is [4,
	/// 9], then GetLog(1, ...) returns the speaker and text of command 9. An out-of-range position
	/// throws.
	/// </summary>
	public void GetLog(int index, ref string name, ref string text)
	{
		int num = LogList[index];
		name = CommandList[num].SpeakerName;
		text = CommandList[num].Text;
	}

	private void EventLoad()
	{
		Debug.Log("EventLoad => " + Singleton<VisitTableMan>.Ins.NowRequestID);
		// With no request ID, nothing is loaded and CommandList stays empty.
		if (string.IsNullOrEmpty(Singleton<VisitTableMan>.Ins.NowRequestID))
		{
			return;
		}
		CurrentTableData = Singleton<VisitTableMan>.Ins.GetTableData(Singleton<VisitTableMan>.Ins.NowRequestID);
		string mainID = CurrentTableData.MainID;
		string text = string.Empty;
		// A Type not listed here leaves the infix empty, which gives a path such as
		// "VisitEvent1__" followed by the main ID.
		switch (CurrentTableData.Type)
		{
		case VisitTableMan.Type.Scenario:
			text = "ep";
			break;
		case VisitTableMan.Type.Ending:
			text = "ed";
			break;
		case VisitTableMan.Type.Monitor:
			text = "sp";
			break;
		case VisitTableMan.Type.DL:
			text = "dl";
			break;
		}
		// The character number is zero-based but the file names are one-based. For example,
		// CharacterNoNow 0 with a Scenario of MainID "01" opens "Data/05Visit/VisitEvent1_ep_01".
		int num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		using (StreamReader streamReader = new StreamReader(TextAssetUtility.OpenStream("Data/05Visit/VisitEvent" + num + "_" + text + "_" + mainID)))
		{
			while (!streamReader.EndOfStream)
			{
				string text2 = streamReader.ReadLine();
				// Rows are split on every comma with no quoting, so a cell (dialogue text
				// included) cannot contain a comma. A row with fewer columns than the reads below
				// throws IndexOutOfRangeException, and that stops the whole load.
				string[] array = text2.Split(',');
				int num2 = 0;
				VisitCommandData item = default(VisitCommandData);
				item.ID = array[num2++];
				item.SpeakerName = array[num2++];
				item.Text = array[num2++];
				if (array[num2++] == "ON")
				{
					item.IsTextDisp = true;
				}
				else
				{
					item.IsTextDisp = false;
				}
				string text3;
				switch (text3 = array[num2++])
				{
				case "彼モーション":
					item.Command = EventCommand.Motion;
					break;
				case "分岐":
					item.Command = EventCommand.BranchAuto;
					break;
				case "選択分岐":
					item.Command = EventCommand.BranchSelect;
					break;
				case "周回分岐":
					item.Command = EventCommand.BranchLoop;
					break;
				case "周回分岐(２回)":
					item.Command = EventCommand.BranchLoop2;
					break;
				case "固定選択":
					item.Command = EventCommand.BranchFixed;
					break;
				case "分岐先":
					item.Command = EventCommand.BranchTarget;
					break;
				case "周回終了":
					item.Command = EventCommand.BranchLoopEnd;
					break;
				case "ジャンプ":
					item.Command = EventCommand.JumpJunction;
					break;
				case "BGM":
					item.Command = EventCommand.BGM;
					break;
				case "SE":
					item.Command = EventCommand.SE;
					break;
				case "EFFECT":
					item.Command = EventCommand.Effect;
					break;
				case "UI":
					item.Command = EventCommand.UI;
					break;
				case "フェードイン(黒)":
					item.Command = EventCommand.FadeInB;
					break;
				case "フェードアウト(黒)":
					item.Command = EventCommand.FadeOutB;
					break;
				case "フェードアウト(黒)テキスト":
					item.Command = EventCommand.FadeOutBText;
					break;
				case "フェードイン(白)":
					item.Command = EventCommand.FadeInW;
					break;
				case "フェードアウト(白)":
					item.Command = EventCommand.FadeOutW;
					break;
				case "目閉じフェードアウト":
					item.Command = EventCommand.FadeOutEye;
					break;
				case "目開きフェードイン":
					item.Command = EventCommand.FadeInEye;
					break;
				case "待機":
					item.Command = EventCommand.Wait;
					break;
				case "イベント":
					item.Command = EventCommand.Event;
					break;
				case "延長面会開始":
					item.Command = EventCommand.StartExtend;
					break;
				case "イベント絵表示":
					item.Command = EventCommand.EventStill;
					break;
				case "面会終了":
					item.Command = EventCommand.End;
					break;
				default:
					item.Command = EventCommand.None;
					break;
				}
				// These two columns are skipped. The column order in the data file must match this
				// read sequence exactly, so adding or removing a column means changing every later
				// index.
				num2++;
				num2++;
				item.BodyMotID = array[num2++];
				item.BodyTexBaseID = array[num2++];
				item.BodyTexSecondID = array[num2++];
				// There are exactly 11 timing columns. An empty cell becomes -1, which marks that
				// slot as unset, so a real timing of -1 cannot be told apart from an empty cell.
				item.BodyTexBlendTiming = new float[11];
				for (int i = 0; i < item.BodyTexBlendTiming.Length; i++)
				{
					if (!StringExtensions.HasValue(array[num2]) || array[num2].Length == 0)
					{
						item.BodyTexBlendTiming[i] = -1f;
					}
					else
					{
						item.BodyTexBlendTiming[i] = Utility.ParseFloat(array[num2]);
					}
					num2++;
				}
				// One column between the body block and the face block is skipped.
				num2++;
				item.FaceMotID = array[num2++];
				item.FaceTexBaseID = array[num2++];
				item.FaceTexSecondID = array[num2++];
				item.FaceTexBlendTiming = new float[11];
				for (int j = 0; j < item.FaceTexBlendTiming.Length; j++)
				{
					if (!StringExtensions.HasValue(array[num2]) || array[num2].Length == 0)
					{
						item.FaceTexBlendTiming[j] = -1f;
					}
					else
					{
						item.FaceTexBlendTiming[j] = Utility.ParseFloat(array[num2]);
					}
					num2++;
				}
				item.FaceEyeTexID = array[num2++];
				item.FaceEyeAnimeNum = array[num2++];
				// One column after the eye settings is skipped before the lip columns.
				num2++;
				item.LipMotSetID = array[num2++];
				item.LipMotVowel = array[num2++];
				if (array[num2++] == "ON")
				{
					item.VoiceIsOnPart = true;
				}
				else
				{
					item.VoiceIsOnPart = false;
				}
				item.VoiceIDs = new string[5];
				for (int k = 0; k < 5; k++)
				{
					item.VoiceIDs[k] = array[num2++];
				}
				// Only "×" turns the outline off. An empty cell or any other value leaves it on.
				if (array[num2++] == "×")
				{
					item.IsOnRimOutline = false;
				}
				else
				{
					item.IsOnRimOutline = true;
				}
				item.PartsID = array[num2++];
				string text4;
				// This switch has no default case, so an unknown value leaves the field at
				// ModelDispCommand.On, the enum's zero value, not at None.
				switch (text4 = array[num2++])
				{
				case "":
					item.PartsDispCommand = ModelDispCommand.None;
					break;
				case "ON":
					item.PartsDispCommand = ModelDispCommand.On;
					break;
				case "OFF":
					item.PartsDispCommand = ModelDispCommand.Off;
					break;
				}
				item.IsCanMotSkip = parseBoolDefaultTrue(array[num2++]);
				// The index has already moved past this cell, so the parse reads num2 - 1. An
				// empty cell gives -1 as the unset value.
				if (StringExtensions.HasValue(array[num2++]))
				{
					item.MotSkipInterp = Utility.ParseFloat(array[num2 - 1]);
				}
				else
				{
					item.MotSkipInterp = -1f;
				}
				string text5;
				// With no default case, an unrecognised end term stays at Blank, the enum's zero
				// value, the same as an empty cell.
				switch (text5 = array[num2++])
				{
				case "":
					item.EndTermCommand = CommandEndTerm.Blank;
					break;
				case "-":
					item.EndTermCommand = CommandEndTerm.None;
					break;
				case "モーションが終わったら":
					item.EndTermCommand = CommandEndTerm.MotionEnd;
					break;
				case "タップすると次":
					item.EndTermCommand = CommandEndTerm.Tap;
					break;
				case "フェードしたら次へ":
					item.EndTermCommand = CommandEndTerm.FadeEnd;
					break;
				case "表示したら次へ":
					item.EndTermCommand = CommandEndTerm.DispEnd;
					break;
				case "音を流したら次へ":
					item.EndTermCommand = CommandEndTerm.SoundStart;
					break;
				case "スキップ禁止モーションが終わったら":
					item.EndTermCommand = CommandEndTerm.NoSkipMotionEnd;
					break;
				}
				item.BranchDirectID = array[num2++];
				// The column after the direct branch ID is skipped.
				num2++;
				string text6;
				switch (text6 = array[num2++])
				{
				case "":
					item.Branch3Kan = MainSystem.Persona3Kan.None;
					break;
				case "感情":
					item.Branch3Kan = MainSystem.Persona3Kan.Emotion;
					break;
				case "感覚":
					item.Branch3Kan = MainSystem.Persona3Kan.Sensation;
					break;
				case "直観":
					item.Branch3Kan = MainSystem.Persona3Kan.Intuition;
					break;
				default:
					item.Branch3Kan = MainSystem.Persona3Kan.None;
					break;
				}
				string text7;
				switch (text7 = array[num2++])
				{
				case "":
					item.BranchAction = MainSystem.PersonaAction.None;
					break;
				case "疑う":
					item.BranchAction = MainSystem.PersonaAction.Doubt;
					break;
				case "疑わない":
					item.BranchAction = MainSystem.PersonaAction.NoDoubt;
					break;
				case "あおる":
					item.BranchAction = MainSystem.PersonaAction.Provoking;
					break;
				case "あおらない":
					item.BranchAction = MainSystem.PersonaAction.NoProvoking;
					break;
				}
				// The column before the player flag ID is skipped.
				num2++;
				item.BranchPlayerFlagID = array[num2++];
				string text8;
				switch (text8 = array[num2++])
				{
				case "":
					item.Branch2Kou = MainSystem.Persona2Kou.None;
					break;
				case "外向":
					item.Branch2Kou = MainSystem.Persona2Kou.Extrovert;
					break;
				case "内向":
					item.Branch2Kou = MainSystem.Persona2Kou.Introvert;
					break;
				}
				string text9;
				switch (text9 = array[num2++])
				{
				case "":
					item.BranchJung = MainSystem.PersonaJung.None;
					break;
				case "外向感情":
					item.BranchJung = MainSystem.PersonaJung.ExtroEmotion;
					break;
				case "外向感覚":
					item.BranchJung = MainSystem.PersonaJung.ExtroSensation;
					break;
				case "外向直観":
					item.BranchJung = MainSystem.PersonaJung.ExtroIntuition;
					break;
				case "内向感情":
					item.BranchJung = MainSystem.PersonaJung.IntroEmotion;
					break;
				case "内向感覚":
					item.BranchJung = MainSystem.PersonaJung.IntroSensation;
					break;
				case "内向直観":
					item.BranchJung = MainSystem.PersonaJung.IntroIntuition;
					break;
				}
				item.BranchPassedID = new string[2];
				for (int l = 0; l < 2; l++)
				{
					item.BranchPassedID[l] = array[num2++];
				}
				item.BranchMonitorID = array[num2++];
				string text10;
				switch (text10 = array[num2++])
				{
				case "A":
					item.BranchEndingPoint = MainSystem.EndingPoint.A;
					break;
				case "B":
					item.BranchEndingPoint = MainSystem.EndingPoint.B;
					break;
				case "C":
					item.BranchEndingPoint = MainSystem.EndingPoint.C;
					break;
				case "":
					item.BranchEndingPoint = MainSystem.EndingPoint.None;
					break;
				}
				// Any non-empty cell marks the extend-charge condition as present. Only "ON" makes
				// it true, so "OFF" or any other text gives present but false.
				string text11 = array[num2++];
				if (StringExtensions.HasValue(text11))
				{
					item.BranchIsExtendChargeInput = true;
					item.BranchIsExtendCharge = ParseExtendCharge(text11);
				}
				else
				{
					item.BranchIsExtendChargeInput = false;
				}
				item.BranchSPTerm = array[num2++];
				item.TargetBranchID = array[num2++];
				item.TargetJunctionID = array[num2++];
				string text12;
				switch (text12 = array[num2++])
				{
				case "":
					item.Accumu3Kan = MainSystem.Persona3Kan.None;
					break;
				case "感情":
				// The numeric codes are accepted as aliases for the text labels in this
				// accumulation column only. The branch column above accepts only the text labels.
				case "0141":
					item.Accumu3Kan = MainSystem.Persona3Kan.Emotion;
					break;
				case "感覚":
				case "0142":
					item.Accumu3Kan = MainSystem.Persona3Kan.Sensation;
					break;
				case "直観":
				case "0143":
					item.Accumu3Kan = MainSystem.Persona3Kan.Intuition;
					break;
				default:
					item.Accumu3Kan = MainSystem.Persona3Kan.None;
					break;
				}
				string text13;
				switch (text13 = array[num2++])
				{
				case "":
					item.AccumuAction = MainSystem.PersonaAction.None;
					break;
				case "疑う":
					item.AccumuAction = MainSystem.PersonaAction.Doubt;
					break;
				case "疑わない":
					item.AccumuAction = MainSystem.PersonaAction.NoDoubt;
					break;
				case "あおる":
					item.AccumuAction = MainSystem.PersonaAction.Provoking;
					break;
				case "あおらない":
					item.AccumuAction = MainSystem.PersonaAction.NoProvoking;
					break;
				}
				item.AccumuPlayerFlagID = array[num2++];
				string text14;
				switch (text14 = array[num2++])
				{
				case "A":
					item.AccumuEndingPoint = MainSystem.EndingPoint.A;
					break;
				case "B":
					item.AccumuEndingPoint = MainSystem.EndingPoint.B;
					break;
				case "C":
					item.AccumuEndingPoint = MainSystem.EndingPoint.C;
					break;
				case "":
					item.AccumuEndingPoint = MainSystem.EndingPoint.None;
					break;
				}
				string text15;
				switch (text15 = array[num2++])
				{
				case "":
					item.Accumu2Type = MainSystem.Persona2Type.None;
					break;
				case "真相":
					item.Accumu2Type = MainSystem.Persona2Type.Truth;
					break;
				case "恋愛":
					item.Accumu2Type = MainSystem.Persona2Type.Romance;
					break;
				}
				string text16;
				switch (text16 = array[num2++])
				{
				case "":
					item.Accumu2Kou = MainSystem.Persona2Kou.None;
					break;
				case "外向":
					item.Accumu2Kou = MainSystem.Persona2Kou.Extrovert;
					break;
				case "内向":
					item.Accumu2Kou = MainSystem.Persona2Kou.Introvert;
					break;
				}
				// This is always false after loading, whatever the SubInputType column holds.
				item.IsCanSubInput = false;
				string text17;
				// With no default case, an unrecognised value stays at Both, the enum's zero
				// value.
				switch (text17 = array[num2++])
				{
				case "×":
					item.SubInputType = SubInputType.None;
					break;
				case "1":
					item.SubInputType = SubInputType.Both;
					break;
				case "2":
					item.SubInputType = SubInputType.Tap;
					break;
				}
				// The camera name is read from the same cell as the camera type, before the index
				// advances. A cell such as "A" therefore sets both the name and CameraType.A.
				item.CameraName = array[num2];
				string text18;
				switch (text18 = array[num2++])
				{
				default:
					item.CameraType = CameraType.None;
					break;
				case "A":
					item.CameraType = CameraType.A;
					break;
				case "B":
					item.CameraType = CameraType.B;
					break;
				}
				item.SEID = Utility.ParseInt(array[num2++]);
				item.BGMID = Utility.ParseInt(array[num2++]);
				item.UIID = array[num2++];
				string text19;
				switch (text19 = array[num2++])
				{
				default:
					item.DASuccessUIType = DASuccessUIType.None;
					break;
				case "1":
					item.DASuccessUIType = DASuccessUIType.Success;
					break;
				}
				item.EventImageID = array[num2++];
				item.EffectType = array[num2++];
				item.EffectLoopNum = Utility.ParseInt(array[num2++]);
				// An empty cell gives -1 as the unset value.
				string text20 = array[num2++];
				if (StringExtensions.HasValue(text20))
				{
					item.GenericTime = text20.ToFloat();
				}
				else
				{
					item.GenericTime = -1f;
				}
				CommandList.Add(item);
			}
		}
	}

	private bool ParseExtendCharge(string isExtendCharge)
	{
		if (isExtendCharge == "ON")
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only "×", "禁止" and "OFF" give false. Empty or any other text gives true.
	/// </summary>
	private static bool parseBoolDefaultTrue(string str)
	{
		bool result = true;
		if (str == "×" || str == "禁止" || str == "OFF")
		{
			result = false;
		}
		return result;
	}
}
