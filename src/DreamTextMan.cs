/*
 * Loads the dream mini-game lines and the result-screen lines for the current character, filtered
 * by the three-character suffix of an accessory ID. SetTextData fills LoadGameText with one line
 * each for Good, Normal and Bad, and it collects every Special row into LoadGameBonusText. It also
 * builds LoadResultText with one list per SheetType, where each list is a run of rows that starts
 * at a chosen ID. OnTriggerInitialize loads the text for ac_100, and GetRandomGameBonusTextData
 * picks a line from the bonus list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DreamTextMan : InitSingleton<DreamTextMan>
{
	/// <summary>
	/// Indexed by SheetType; each inner list is one matched block of result rows.
	/// </summary>
	public List<List<ResultTextData>> LoadResultText { get; private set; }
	public GameTextData[] LoadGameText { get; private set; }
	public List<GameTextData> LoadGameBonusText { get; private set; }

	public enum FaceType
	{
		Bonus = 0,
		Normal,
		Num,
	}

	public struct GameTextData
	{
		public string ID;
		public string Text;
		public string FaceMotID;
		public string RipMotSetID;
		public string RipMotVowel;
		public string[] VoiceIDs;
	}

	public struct ResultTextData
	{
		public string ID;
		public string Text;
		public string FaceMotID;
		public string FaceTexBaseID;
		public string FaceTexSecondID;
		public float[] FaceTexBlendTiming;
		public bool IsOnRimOutline;
		public string RipMotSetID;
		public string RipMotVowel;
		public bool IsCanMotSkip;
		public string[] VoiceIDs;
		public string CameraID;
		public int SEID;
		public int BGMID;
	}

	public enum SheetType
	{
		Good = 0,
		Normal,
		Bad,
		Special,
		FaceProg,
		Num,
	}

	public override void OnTriggerInitialize()
	{
		string matching = "ac_100";
		SetTextData(matching);
	}

	public GameTextData GetRandomGameBonusTextData()
	{
		// Random.Range with ints excludes the upper bound, so the index stays in range, but the
		// bonus list must hold at least one row.
		var idx = UnityEngine.Random.Range(0, LoadGameBonusText.Count);
		return LoadGameBonusText[idx];
	}

	public void SetTextData(string acceID, bool isFirst = true)
	{
		// Only the last three characters are compared; ac_100 gives 100.
		var matching = acceID.Substring(acceID.Length - 3, 3);

		//テキスト読み込み
		LoadGameText = new GameTextData[(int)SheetType.Num - 2];
		// When isFirst is false, the existing bonus list is kept and Special rows are not added
		// again.
		if (isFirst)
			LoadGameBonusText = new List<GameTextData>();
		LoadResultText = new List<List<ResultTextData>>();

		var num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		var filePath = "Data/07Dream/DreamGameText" + num + "_1_";
		for (int i = 0; i < (int)SheetType.Num; i++)
		{
			if (i == (int)SheetType.FaceProg)
				continue;

			if (i != (int)SheetType.Special)
			{
				LoadGameText[i] = new GameTextData();
			}

			var stream = TextAssetUtility.OpenStream(filePath + i);
			using (var sr = new System.IO.StreamReader(stream))
			{
				while (sr.EndOfStream == false)
				{
					var buffer = sr.ReadLine();
					var dat = buffer.Split(',');

					//カウント
					var idx = 0;
					if (i != (int)SheetType.Special)
					{
						// A non-Special sheet keeps only the first row whose ID ends with the
						// matching suffix, then stops reading.
						if (dat[0].Substring(dat[0].Length - 3, 3) != matching)
							continue;
					}

					var textDat = new GameTextData();
					textDat.ID = dat[idx++];
					idx++;
					textDat.Text = dat[idx++];
					// Each literal /n sequence in the sheet becomes a real line break.
					textDat.Text = textDat.Text.Replace("/n", "\n");
					idx++;
					textDat.FaceMotID = dat[idx++];
					idx++;
					textDat.RipMotSetID = dat[idx++];
					textDat.RipMotVowel = dat[idx++];
					textDat.VoiceIDs = new string[3];
					for (int j = 0; j < 3; j++)
					{
						textDat.VoiceIDs[j] = dat[idx++];
					}

					if (i != (int)SheetType.Special)
					{
						LoadGameText[i] = textDat;
						break;
					}
					else
					{
						if (isFirst)
							LoadGameBonusText.Add(textDat);
					}
				}
			}
		}

		filePath = "Data/07Dream/DreamResultText" + num + "_1_";
		for (int i = 0; i < (int)SheetType.Num; i++)
		{
			LoadResultText.Add(new List<ResultTextData>());

			var randVal = 0;
			//EPだけランダムで振る
			if (i == (int)SheetType.Good || i == (int)SheetType.Normal)
			{
				//100以外なら0か1だけ
				var matchingMax = 2;
				// The Good and Normal sheets pick a variant digit at random: 0 or 1, or 0 to 2 for
				// the 100 suffix.
				if (matching == "100")
					matchingMax = 3;
				randVal = UnityEngine.Random.Range(0, matchingMax);
			}

			//指定のIDをコピー
			var isMatchingID = false;
			var stream = TextAssetUtility.OpenStream(filePath + i);
			using (var sr = new System.IO.StreamReader(stream))
			{
				while (sr.EndOfStream == false)
				{
					var buffer = sr.ReadLine();
					var dat = buffer.Split(',');

					//カウント
					var idx = 0;

					// Until a start row is found, a row needs a non-empty ID whose last character
					// equals randVal. For Good and Normal, the three characters before the last
					// must also match the suffix, so suffix 100 with randVal 1 accepts an ID
					// ending in 1001. After the start row, rows with an empty ID are appended as
					// continuation lines, and the next non-empty ID ends the block.
					if (isMatchingID == false)
					{
						if (dat[0] == string.Empty)
							continue;
						//EPじゃなければ飛ばす
						if ((i == (int)SheetType.Good || i == (int)SheetType.Normal) && dat[0].Substring(dat[0].Length - 4, 3) != matching)
							continue;

						//ラスト桁のランダム
						if (dat[0].Substring(dat[0].Length - 1, 1) != randVal.ToString())
							continue;
					}
					else
					{
						//空白で終了
						if (dat[0] != string.Empty)
							break;
					}

					//指定IDは削らず引っ張ってくる
					isMatchingID = true;

					var textDat = new ResultTextData();
					textDat.ID = dat[idx++];
					idx++;
					idx++;
					idx++;
					textDat.Text = dat[idx++];
					textDat.Text = textDat.Text.Replace("/n", "\n");
					idx++;
					textDat.FaceMotID = dat[idx++];
					textDat.FaceTexBaseID = dat[idx++];
					textDat.FaceTexSecondID = dat[idx++];
					textDat.FaceTexBlendTiming = new float[11];
					for (int j = 0; j < textDat.FaceTexBlendTiming.Length; j++)
					{
						// An empty timing cell becomes -1, so every one of the 11 slots is filled.
						if (!dat[idx].HasValue() || dat[idx].Length == 0)
							textDat.FaceTexBlendTiming[j] = -1;
						else
							textDat.FaceTexBlendTiming[j] = Utility.ParseFloat(dat[idx]);
						++idx;
					}
					// A cell reading × turns the outline off; any other value, including an empty
					// cell, turns it on.
					if (dat[idx++] != "×")
						textDat.IsOnRimOutline = true;
					else
						textDat.IsOnRimOutline = false;
					idx++;
					textDat.RipMotSetID = dat[idx++];
					textDat.RipMotVowel = dat[idx++];
					// As with the outline, only × disables motion skipping.
					if (dat[idx++] != "×")
						textDat.IsCanMotSkip = true;
					else
						textDat.IsCanMotSkip = false;
					textDat.VoiceIDs = new string[5];
					for (int j = 0; j < 5; j++)
					{
						textDat.VoiceIDs[j] = dat[idx++];
					}
					textDat.CameraID = dat[idx++];
					textDat.SEID = Utility.ParseInt(dat[idx++]);
					textDat.BGMID = Utility.ParseInt(dat[idx++]);

					LoadResultText[i].Add(textDat);
				}
			}
		}
	}

	private void Awake()
	{
		// Duplicate instances remove themselves, so only the singleton keeps loaded text.
		if (this != Singleton<DreamTextMan>.Ins)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
	}
}
