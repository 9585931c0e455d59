/*
 * Loads one event script from a comma-separated text asset into a list of command records, and
 * keeps a log of which commands were recorded so their speaker and text can be read back. Awake
 * creates the two lists, then Start runs EventLoad. EventLoad asks VisitTableMan for the table
 * entry of its current request ID and builds the asset path from the entry's type, its main ID and
 * the current character number. It then parses each line into a VisitCommandData by reading the
 * cells in a fixed order. SaveLog and GetLog both index into CommandList, so they only give
 * results once EventLoad has filled it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton&lt;VisitMan&gt;.Ins decides which instance is kept. Any other instance destroys its
/// own GameObject in Awake before creating any lists.
/// </summary>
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

	/// <summary>
	/// Set from cell 4 of each row by matching a fixed label. Any unlisted label, including an
	/// empty cell, gives None, and the parser never assigns Max.
	/// </summary>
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

	/// <summary>
	/// Blank means the cell was empty and None means it held a dash, so the two stay apart. Because
	/// Blank is the first member, it is also what a row keeps when the cell matches no label, since
	/// each row's struct starts zeroed.
	/// </summary>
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

	/// <summary>
	/// One parsed row. Its arrays are allocated fresh for every row with fixed lengths: 11 blend
	/// timings each for body and face, 5 voice IDs and 2 passed IDs.
	/// </summary>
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
		/// True when any of seven branch conditions is set. These are a present extend-charge cell
		/// (its ON or other value is not checked), a non-empty player flag ID, or a non-None
		/// Branch3Kan, BranchAction, Branch2Kou, BranchJung or BranchEndingPoint. BranchPassedID,
		/// BranchMonitorID and BranchSPTerm do not count.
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
	/// Both constants equal the -1 that the parser writes for empty float cells, so comparing a
	/// field against either tells whether its cell was blank.
	/// </summary>
	public const float ErrorNumHokan = -1f;

	public const float ErrorNumTime = -1f;

	/// <summary>
	/// Positions in CommandList, in the order SaveLog received them; duplicates are kept.
	/// </summary>
	public List<int> LogList { get; private set; }

	public List<VisitCommandData> CommandList;

	public VisitTableMan.VisitTableData CurrentTableData;

	/// <summary>
	/// Must run before Start, because EventLoad adds to CommandList.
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

	private void Start()
	{
		EventLoad();
	}

	/// <summary>
	/// Only rejects an index at or past CommandList.Count, so a call made before EventLoad has
	/// filled the list records nothing.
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
	/// index is a position in LogList, not in CommandList. After SaveLog(5) and SaveLog(9),
	/// GetLog(1, ...) returns the speaker and text of command 9. Neither lookup is range-checked
	/// here, so an index outside either list throws ArgumentOutOfRangeException.
	/// </summary>
	public void GetLog(int index, ref string name, ref string text)
	{
		int commandIndex = LogList[index];
		name = CommandList[commandIndex].SpeakerName;
		text = CommandList[commandIndex].Text;
	}

	/// <summary>
	/// Returns without loading when no request ID is set, which leaves CommandList empty and
	/// CurrentTableData unchanged. Rows are appended to CommandList rather than replacing what it
	/// already holds.
	/// </summary>
	private void EventLoad()
	{
		Debug.Log("EventLoad => " + Singleton<VisitTableMan>.Ins.NowRequestID);
		if (string.IsNullOrEmpty(Singleton<VisitTableMan>.Ins.NowRequestID))
		{
			return;
		}
		CurrentTableData = Singleton<VisitTableMan>.Ins.GetTableData(Singleton<VisitTableMan>.Ins.NowRequestID);
		string mainID = CurrentTableData.MainID;
		string fileType = string.Empty;
		// A table type other than these four leaves fileType empty, which gives a path with two
		// adjacent underscores.
		switch (CurrentTableData.Type)
		{
		case VisitTableMan.Type.Scenario:
			fileType = "ep";
			break;
		case VisitTableMan.Type.Ending:
			fileType = "ed";
			break;
		case VisitTableMan.Type.Monitor:
			fileType = "sp";
			break;
		case VisitTableMan.Type.DL:
			fileType = "dl";
			break;
		}
		// Character numbers in file names start at 1. With CharacterNoNow 0, type Scenario and a
		// main ID of 01, the path is Data/05Visit/VisitEvent1_ep_01.
		int fileNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		using (StreamReader streamReader = new StreamReader(TextAssetUtility.OpenStream("Data/05Visit/VisitEvent" + fileNo + "_" + fileType + "_" + mainID)))
		{
			// Every line becomes a command; no header line is skipped. A row needs at least 85
			// comma-separated cells (indices 0 to 84). A shorter row, an empty line included,
			// throws IndexOutOfRangeException out of EventLoad. Split does not handle quoting, so
			// a comma inside the text shifts every later column.
			while (!streamReader.EndOfStream)
			{
				string line = streamReader.ReadLine();
				string[] values = line.Split(',');
				int idx = 0;
				VisitCommandData item = default(VisitCommandData);
				item.ID = values[idx++];
				item.SpeakerName = values[idx++];
				item.Text = values[idx++];
				// Only the exact mark ON sets the flag; anything else, an empty cell included,
				// clears it.
				if (values[idx++] == "ON")
				{
					item.IsTextDisp = true;
				}
				else
				{
					item.IsTextDisp = false;
				}
				switch (values[idx++])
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
				// Cells 5 and 6 are skipped, so body motion data starts at cell 7.
				idx++;
				idx++;
				item.BodyMotID = values[idx++];
				item.BodyTexBaseID = values[idx++];
				item.BodyTexSecondID = values[idx++];
				// Reads cells 10 to 20 in turn, and an empty cell stores -1 in its slot.
				item.BodyTexBlendTiming = new float[11];
				for (int i = 0; i < item.BodyTexBlendTiming.Length; i++)
				{
					if (!StringExtensions.HasValue(values[idx]) || values[idx].Length == 0)
					{
						item.BodyTexBlendTiming[i] = -1f;
					}
					else
					{
						item.BodyTexBlendTiming[i] = Utility.ParseFloat(values[idx]);
					}
					idx++;
				}
				// Cell 21 is skipped. Face data starts at cell 22, and its 11 timings take cells
				// 25 to 35.
				idx++;
				item.FaceMotID = values[idx++];
				item.FaceTexBaseID = values[idx++];
				item.FaceTexSecondID = values[idx++];
				item.FaceTexBlendTiming = new float[11];
				for (int j = 0; j < item.FaceTexBlendTiming.Length; j++)
				{
					if (!StringExtensions.HasValue(values[idx]) || values[idx].Length == 0)
					{
						item.FaceTexBlendTiming[j] = -1f;
					}
					else
					{
						item.FaceTexBlendTiming[j] = Utility.ParseFloat(values[idx]);
					}
					idx++;
				}
				item.FaceEyeTexID = values[idx++];
				item.FaceEyeAnimeNum = values[idx++];
				// Cell 38 is skipped, so lip data starts at cell 39.
				idx++;
				item.LipMotSetID = values[idx++];
				item.LipMotVowel = values[idx++];
				if (values[idx++] == "ON")
				{
					item.VoiceIsOnPart = true;
				}
				else
				{
					item.VoiceIsOnPart = false;
				}
				// Cells 42 to 46 are copied as they stand, empty ones included.
				item.VoiceIDs = new string[5];
				for (int k = 0; k < 5; k++)
				{
					item.VoiceIDs[k] = values[idx++];
				}
				// Only the × mark turns the outline off; any other value, empty included, turns it
				// on.
				if (values[idx++] == "×")
				{
					item.IsOnRimOutline = false;
				}
				else
				{
					item.IsOnRimOutline = true;
				}
				item.PartsID = values[idx++];
				// A value other than the three listed leaves PartsDispCommand at On, because On is
				// the first member of ModelDispCommand and the struct starts zeroed.
				switch (values[idx++])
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
				// Cell 50; parseBoolDefaultTrue decides which marks disable skipping.
				item.IsCanMotSkip = parseBoolDefaultTrue(values[idx++]);
				// The index has already moved past this cell, so the parse reads idx - 1. An
				// empty cell gives -1 as the unset value.
				if (StringExtensions.HasValue(values[idx++]))
				{
					item.MotSkipInterp = Utility.ParseFloat(values[idx - 1]);
				}
				else
				{
					item.MotSkipInterp = -1f;
				}
				// An unlisted label leaves EndTermCommand at Blank, its zero value.
				switch (values[idx++])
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
				item.BranchDirectID = values[idx++];
				// Cell 54 is skipped between BranchDirectID and the Branch3Kan cell at 55.
				idx++;
				switch (values[idx++])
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
				switch (values[idx++])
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
				// Cell 57 is skipped before the player flag ID in cell 58.
				idx++;
				item.BranchPlayerFlagID = values[idx++];
				switch (values[idx++])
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
				switch (values[idx++])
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
					item.BranchPassedID[l] = values[idx++];
				}
				item.BranchMonitorID = values[idx++];
				switch (values[idx++])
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
				// Cell 65. BranchIsExtendChargeInput records whether the cell held anything, and
				// BranchIsExtendCharge records whether it was ON, so an empty cell and a non-ON
				// value stay distinguishable. When the cell is empty, BranchIsExtendCharge keeps
				// false from the zeroed struct.
				string extendCharge = values[idx++];
				if (StringExtensions.HasValue(extendCharge))
				{
					item.BranchIsExtendChargeInput = true;
					item.BranchIsExtendCharge = ParseExtendCharge(extendCharge);
				}
				else
				{
					item.BranchIsExtendChargeInput = false;
				}
				item.BranchSPTerm = values[idx++];
				item.TargetBranchID = values[idx++];
				item.TargetJunctionID = values[idx++];
				// The accumulation cells 69 to 74 use the same label sets as the branch cells. For
				// this column, each of three four-digit codes is also accepted as an alternative
				// to its label.
				switch (values[idx++])
				{
				case "":
					item.Accumu3Kan = MainSystem.Persona3Kan.None;
					break;
				case "感情":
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
				switch (values[idx++])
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
				item.AccumuPlayerFlagID = values[idx++];
				switch (values[idx++])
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
				switch (values[idx++])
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
				switch (values[idx++])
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
				// No column feeds IsCanSubInput, so every row gets false.
				item.IsCanSubInput = false;
				// An unmatched value leaves SubInputType at Both, its zero value, which is the
				// same result as the mark 1.
				switch (values[idx++])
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
				// Reads cell 76 without advancing, so CameraName keeps the raw text while the
				// switch below reads the same cell for CameraType. Anything other than A or B
				// gives None.
				item.CameraName = values[idx];
				switch (values[idx++])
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
				item.SEID = Utility.ParseInt(values[idx++]);
				item.BGMID = Utility.ParseInt(values[idx++]);
				item.UIID = values[idx++];
				switch (values[idx++])
				{
				default:
					item.DASuccessUIType = DASuccessUIType.None;
					break;
				case "1":
					item.DASuccessUIType = DASuccessUIType.Success;
					break;
				}
				item.EventImageID = values[idx++];
				item.EffectType = values[idx++];
				item.EffectLoopNum = Utility.ParseInt(values[idx++]);
				// Cell 84 is the last one read; an empty cell gives -1.
				string genericTime = values[idx++];
				if (StringExtensions.HasValue(genericTime))
				{
					item.GenericTime = genericTime.ToFloat();
				}
				else
				{
					item.GenericTime = -1f;
				}
				CommandList.Add(item);
			}
		}
	}

	/// <summary>
	/// An exact, case-sensitive match: on, On or any other text returns false. EventLoad calls this
	/// only for a non-empty cell.
	/// </summary>
	private bool ParseExtendCharge(string isExtendCharge)
	{
		if (isExtendCharge == "ON")
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false only for the ×, 禁止 and OFF marks. Every other value, an empty cell or unknown
	/// text included, returns true.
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
