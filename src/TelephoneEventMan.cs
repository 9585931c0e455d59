/*
 * Reads one telephone event script for the current character into EventDataList, one
 * TelephoneEventData per CSV row. LoadTelephoneEvent picks the file by character number and table
 * ID. SetDatData clears the list and converts each row's command and persona labels into enum
 * values, and any label it does not know becomes None. Awake must have created EventDataList
 * before the first load, because SetDatData clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 電話イベントテーブルの管理クラス
/// </summary>
public class TelephoneEventMan : Singleton <TelephoneEventMan>
{
	public enum EventCommand
	{
		Talk = 0 ,
		BranchPoint ,
		BranchTarget ,
		Junction ,
		IncomingUI ,
		CallingUI ,
		BGM ,
		SE ,
		Wait ,
		End ,
		None ,
	}

	public struct TelephoneEventData
	{
		public string				ID ;
		public EventCommand			Command ;
		public string				SpeakerName ;
		public string				Text ;
		public MainSystem.Persona3Kan	Accumulate3Kan ;
		public MainSystem.Persona2Kou		Accumulate2Kou ;
		public string				BranchTargetID ;
		public string				JunctionID ;
		public float				GeneralTime ;
		public int					SoundBGMID ;
		public int					SoundSEID ;
		public string[]				SoundVoiceID ;
		public string				Special ;
	}

	public List<TelephoneEventData>	EventDataList ;
	public string					SelectID{ get; set; }

	public void LoadTelephoneEvent( string tableID ){
		SetDatData( tableID ) ;
	}

	/// <summary>
	/// DATからの更新
	/// </summary>
	private void SetDatData( string tableID )
	{
		EventDataList.Clear();

		string fileName = "Data/08Telephone/TelephoneEvent" ;

		var num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

		// Character number 0 with table ID 01 opens Data/08Telephone/TelephoneEvent1_01.
		var stream = TextAssetUtility.OpenStream(fileName + num + "_" + tableID);
		using (var sr = new System.IO.StreamReader(stream))
		{
			while (sr.EndOfStream == false)
			{
				var buffer = sr.ReadLine();
				var dat = buffer.Split(',');

				var idx = 0;
				var setDat = new TelephoneEventData();
				setDat.ID = dat[idx++];
				// Each command label maps to one EventCommand; any other text, including an empty
				// cell, becomes None.
				switch (dat[idx++])
				{
				case "会話":
				    setDat.Command = EventCommand.Talk;
				    break;
				case "分岐":
				    setDat.Command = EventCommand.BranchPoint;
				    break;
				case "分岐先":
				    setDat.Command = EventCommand.BranchTarget;
				    break;
				case "合流":
				    setDat.Command = EventCommand.Junction;
				    break;
				case "UI（着信中）":
				    setDat.Command = EventCommand.IncomingUI;
				    break;
				case "UI（呼出中）":
				    setDat.Command = EventCommand.CallingUI;
				    break;
				case "BGM":
				    setDat.Command = EventCommand.BGM;
				    break;
				case "SE":
				    setDat.Command = EventCommand.SE;
				    break;
				case "待機":
				    setDat.Command = EventCommand.Wait;
				    break;
				case "終了":
				    setDat.Command = EventCommand.End;
				    break;
				default:
				    setDat.Command = EventCommand.None;
				    break;
				}
				setDat.SpeakerName = dat[idx++];
				setDat.Text = dat[idx++];
				switch (dat[idx++])
				{
				case "感情":
				    setDat.Accumulate3Kan = MainSystem.Persona3Kan.Emotion;
				    break;
				case "感覚":
				    setDat.Accumulate3Kan = MainSystem.Persona3Kan.Sensation;
				    break;
				case "直観":
				    setDat.Accumulate3Kan = MainSystem.Persona3Kan.Intuition;
				    break;
				default:
				    setDat.Accumulate3Kan = MainSystem.Persona3Kan.None;
				    break;
				}
				switch (dat[idx++])
				{
				case "外向":
				    setDat.Accumulate2Kou = MainSystem.Persona2Kou.Extrovert;
				    break;
				case "内向":
				    setDat.Accumulate2Kou = MainSystem.Persona2Kou.Introvert;
				    break;
				default:
				    setDat.Accumulate2Kou = MainSystem.Persona2Kou.None;
				    break;
				}
				setDat.BranchTargetID = dat[idx++];
				setDat.JunctionID     = dat[idx++];
				// After JunctionID, idx is 8. The first idx += 2 reads column 10 and leaves idx at
				// 10, the next reads column 12, and ++idx moves to 13 for the SE ID, so columns 8,
				// 9 and 11 are skipped.
				setDat.GeneralTime    = Utility.ParseFloat(dat[idx += 2]);
				setDat.SoundBGMID     = Utility.ParseInt(dat[idx += 2]);
				++idx;
				setDat.SoundSEID      = Utility.ParseInt(dat[idx++]);

				var voiceValue        = new List<string>();
				// Columns 14 to 18 hold up to five voice IDs. Empty cells are dropped, so
				// SoundVoiceID can hold fewer than five entries or none.
				for (var i = 0; i < 5; ++i)
				{
					if (dat[idx] != string.Empty)
						voiceValue.Add(dat[idx]);

					++idx;
				}
				setDat.SoundVoiceID   = voiceValue.ToArray();
				// Special comes from column 19, so each row needs at least 20 columns.
				setDat.Special        = dat[idx++];

				EventDataList.Add(setDat);
			}
		}
	}

	private void Awake()
	{
		if ( this != Singleton<TelephoneEventMan>.Ins )
		{
			GameObject.Destroy( this.gameObject ) ;
			return;
		}

		// The list is created only here and is reused across loads.
		EventDataList = new List<TelephoneEventData>() ;
	}

	private void Start()
	{

	}

	private void Update()
	{
	}
}
