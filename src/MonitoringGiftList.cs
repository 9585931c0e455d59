/*
 * Loads the gift list and the motion acceptance tables for the current character from
 * comma-separated text assets, and tracks one pending gift request, a bath-priority flag, the
 * current underwear item and a send count per gift. OnTriggerInitialize must run first, because it
 * fills the lists and index dictionaries that every lookup uses and then restores saved state. A
 * request stored by SetSashiireID is finished by SendOK, which is called directly or from
 * ExecuteTimeChange. SendOK counts the send, clears and saves the request, raises intimacy, may
 * set bath priority and then notifies the monitor quest or topic system.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Save;

public class MonitoringGiftList : InitSingleton<MonitoringGiftList>
{
	/// <summary>
	/// One row of the gift list, filled by LoadGiftList in column order.
	/// </summary>
	[System.Serializable]
	public class GiftData
	{
		/// <summary>
		/// None, and N in AcceptanceType, is what the parsers return when the cell text matches no
		/// known value.
		/// </summary>
		public enum kind { Key,Monitor,Gift,None };
		public enum UniqOrGene { Unique,General,None };
		public enum liking { Like,Dislike,Normal,None };
		public enum AcceptanceType { A, B, C,N }
		// 差し入れ管理
		//Excel参照
		public string SashiID;
		public string itemID;
		public string BranchFlag;
		public int BranchCount;
		public kind Kindtype;
		public UniqOrGene UorGtype;
		public liking Liketype;
		public AcceptanceType Accepttype;
		public string MotionTable;
		public string SendCountFlag;
		public string isBathPriority;
		public string MonitorQuestID;//監視お願い
	};
	/// <summary>
	/// Rows are kept in file order, and WillChangeGiftItem relies on rows for the same itemID
	/// sitting next to each other.
	/// </summary>
	public List<GiftData> GiftItemList { get; private set; }   //差し入れList
	public bool IsRunningGiftEvent { get; private set; }       //差し入れ処理実行中
	public bool IsRunningBathEvent { get; private set; }        //風呂
	/// <summary>
	/// Upper bound used by IncrementSendCount; a count that reaches 99 stops growing.
	/// </summary>
	private const int ItemCountLimit = 99;

	/// <summary>
	/// Maps each SashiID to its row index in GiftItemList; if an ID repeats, its first row wins.
	/// </summary>
	private Dictionary<string, int> GIList_IdxSID;
	#region Save対象
	private string _RequestGiftID = string.Empty;//差し入れID
	public string RequestGiftID { get { return _RequestGiftID; } private set { _RequestGiftID = value; } }
	private bool _IsBathPriority = false;       //下着優先フラグ
	public bool IsBathPriority { get { return _IsBathPriority; } private set { _IsBathPriority = value; } }

	/// <summary>
	/// Send count for each SashiID, seeded from the save data by row position in LoadGiftList and
	/// written back in IncrementSendCount.
	/// </summary>
	Dictionary<string, int> SendIDList = null;
	private string _CurrentUnderwearItemID = string.Empty;                  //現在着ている下着のID
	/// <summary>
	/// While nothing is stored, the getter returns a fixed default item ID, so readers and SaveInfo
	/// never get an empty value.
	/// </summary>
	public string CurrentUnderwearItemID { get { if (string.IsNullOrEmpty(_CurrentUnderwearItemID)) { return "item1_ID_2010"; } return _CurrentUnderwearItemID; } private set { _CurrentUnderwearItemID = value; } }
	#endregion Save対象

	#region モーション絡み
	private const string MonitoringBasePath = "Data/04Monitoring/MonitoringGiftList";
	private const string sashiireListPath1 = "_GiftList1";
	private const string tsmtableListPath1 = "_tsm1_table";
	private const string sashiireListPath2 = "_GiftList2";
	private const string tsmtableListPath2 = "_tsm2_table";
	private List<MonitoringExcelData.AcceptTable> AcceptTableList = null;
	/// <summary>
	/// Maps each accept table's TableID to its index in AcceptTableList.
	/// </summary>
	private Dictionary<string, int> ATList_IdxTID;
	#endregion モーション絡み
	void Awake()
	{
		// A duplicate instance destroys its GameObject before creating any collections, so only
		// the singleton holds data.
		if ( this != Singleton<MonitoringGiftList>.Ins )
		{
			Destroy( this.gameObject );
			return;
		}

		// Collections are created here so that OnTriggerInitialize can clear and fill them later.
		GiftItemList = new List<GiftData>();
		AcceptTableList = new List<MonitoringExcelData.AcceptTable>();
		SendIDList = new Dictionary<string, int>();
		GIList_IdxSID = new Dictionary<string, int>();
		ATList_IdxTID = new Dictionary<string, int>();
	}
	protected override void Start()
	{
		base.Start();
	}

	//指定したゾーンに入ったら自動お届け実行
	public void ExecuteTimeChange( MainSystem.TimeZone zone )
	{
		//要求中でない場合は実行しない
		if (!RequestGiftID.HasValue())
		{
			// No request is pending, so there is nothing to deliver.
			return;
		}

		//起床時間は実行しない
		if ( zone == MainSystem.TimeZone.Morning )
		{
			// A pending request survives the Morning zone; any other zone forces delivery.
			return;
		}

		Debug.Log(StringExtensions.Orange("時間帯経過による自動的差し入れ受け取り"));
		//問答無用で受取る
		SendOK();
	}


	/// <summary>
	/// Excelファイルの読み込みや、初期設定
	/// </summary>
	public override void OnTriggerInitialize()
	{
		// LoadGiftList must run first because it builds GIList_IdxSID and SendIDList; LoadSaveData
		// then restores the pending request that those lookups resolve.
		LoadGiftList();
		LoadAcceptTable();
		LoadSaveData();
	}

	/// <summary>
	/// Intimacy added per delivered gift, split by Unique and General; both start at 1 until
	/// SetAddValueIntimacy replaces them.
	/// </summary>
	private float AddValueIntimacyUnique = 1f;
	private float AddValueIntimacyGeneric = 1f;
	public void SetAddValueIntimacy( float unique, float generic )
	{
		AddValueIntimacyUnique = unique;
		AddValueIntimacyGeneric = generic;
	}

	public void SetSashiireID( string id )
	{
		//まだ今の差し入れItemが残ってる場合
		if (RequestGiftID.HasValue())
		{
			// An older request that is still pending is delivered first, so its send count,
			// intimacy and notification are applied before the new ID overwrites it.
			Debug.LogWarning(StringExtensions.Yellow("[保険処理] 差し入れＩＤが残っていたので差し入れ処理を行います"));
			//好感度を上げて画像を描画する必要があるかもしれないので処理を行わせてもらう
			SendOK();
		}
		Debug.Log(StringExtensions.Formats("差し入れID => {0}",id));
		RequestGiftID = id;
		// Stays true until SendOK or RunSendEvent clears it.
		IsRunningGiftEvent = true;
		
		SaveInfo();
	}

	/// <summary>
	/// 差し入れ動作用テープルを取ってくる
	/// </summary>
	/// <returns></returns>
	public MonitoringExcelData.AcceptTable GetCurrentTable()
	{
		if ( !RequestGiftID.HasValue() )
		{
			return null;
		}

		// The dictionary indexers throw KeyNotFoundException if the request ID or its MotionTable
		// was not loaded.
		int idx = GIList_IdxSID[RequestGiftID];
		string strTableID = GiftItemList[idx].MotionTable;
		MonitoringExcelData.AcceptTable retTable = AcceptTableList[ATList_IdxTID[strTableID]];
		
		//テーブルに選択した差し入れを登録
		retTable.giftID = GiftItemList[idx].SashiID;
		return retTable;
	}

	/// <summary>
	/// モーション処理が正常終了した際に呼ぶ
	/// モーション終了は差し出し終了であり、受け取り終了ではない。
	/// </summary>
	public void SendOK()
	{
		Debug.Log("SendOK " + RequestGiftID);
		// With no pending request the method returns, so a second call after a delivery does
		// nothing.
		if ( !RequestGiftID.HasValue() )
		{
			return;
		}

		IsRunningGiftEvent = false;

		//差し出し成功後にIDを消すため、ここでデータを取得しておく
		GiftData currentGiftData = GiftItemList[GIList_IdxSID[RequestGiftID]];

		//差し入れ回数増加
		IncrementSendCount(RequestGiftID);

		// The ID is cleared and saved before the follow-up effects run, so the save already shows
		// no pending request.
		RequestGiftID = string.Empty;
		//セーブ対象の情報は更新されている。
		SaveInfo();

		//――――以下、基本的にイベント終了処理――――//

		//親密度を上昇させる
		AddIntimacyPoint(currentGiftData);

		//もしも、下着データだったら最後につけるようにする
		//ここでフラグをONに
		SetGiftUnderwear(currentGiftData);

		//監視の映像を見るパターン
		if (currentGiftData.MonitorQuestID.HasValue())
		{
			Singleton<MonitorQuestMan>.Ins.ChangeProgress(currentGiftData.MonitorQuestID);
		}
		//通常の差し入れ画面パターン
		else
		{
			Singleton<TopicMan>.Ins.NoticeReceiveNotMonitor(currentGiftData.itemID);
		}
	}

	//単純に、好感度の計算をやめるだけで、
	//パラメータの計算は実行する。
	public void RunSendEvent()
	{
		// Clears only the running flag; RequestGiftID stays set, so a later SendOK or
		// ExecuteTimeChange still delivers the gift.
		if ( !IsRunningGiftEvent )
		{
			return;
		}

		IsRunningGiftEvent = false;
	}

	public void RunBathEvent()
	{
		if ( !IsRunningBathEvent )
		{
			return;
		}

		// IsBathPriority is left on; only BathOK clears it.
		IsRunningBathEvent = false;
	}
	//風呂入って出てきたら消されるので、処理が危うい
	public void BathOK()
	{
		// Ends bath priority and saves; CurrentUnderwearItemID keeps the last delivered underwear.
		Debug.Log("下着優先行動終了");
		IsBathPriority = false;
		IsRunningBathEvent = false;
		SaveInfo();
	}

	public bool IsSent(string itemID)
	{
		// Several SashiIDs can share one itemID. For example, with two rows for item X and counts
		// 0 and 2, the second row returns true.
		for ( int i = 0; i < GiftItemList.Count; i++ )
		{
			if (GiftItemList[i].itemID != itemID)
			{
				continue;
			}
			if (SendIDList[GiftItemList[i].SashiID] <= 0)
			{
				continue;
			}
			//１つでも送っていれば、true
			return true;
		}
		return false;
	}

	//次回送られるアイテムが変更しているか否かを取ってくる
	public bool WillChangeGiftItem(GiftData data)
	{
		// If the next row is for the same item, the result is true while this row's count is below
		// that row's BranchCount: a count of 1 against 3 gives true, and 3 gives false. If instead
		// the previous row is for the same item, the result is true once that row's count reaches
		// this row's BranchCount. A row with no same-item neighbour returns true.
		int idx = GIList_IdxSID[data.SashiID];
		if (idx + 1 < GiftItemList.Count && data.itemID == GiftItemList[idx + 1].itemID)
		{
			if (SendIDList[data.SashiID] < GiftItemList[idx + 1].BranchCount)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (idx - 1 >= 0 && data.itemID == GiftItemList[idx - 1].itemID)
		{
			if (SendIDList[GiftItemList[idx - 1].SashiID] >= GiftItemList[idx].BranchCount)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return true;
		}
	}

	public int GetSashiIDIdx( string sashiID )
	{
		// Throws KeyNotFoundException for an ID that was not loaded.
		return GIList_IdxSID[sashiID];
	}

	private void SetGiftUnderwear( GiftData giftData )
	{
		// Any non-empty text in the isBathPriority column counts as set.
		if ( !giftData.isBathPriority.HasValue() )
		{
			return;
		}

		Debug.Log("下着差し入れ完了");
		IsBathPriority = true;
		IsRunningBathEvent = true;
		CurrentUnderwearItemID = giftData.itemID;
		SaveInfo();
	}
	private void IncrementSendCount( string sendid )
	{
		// IDs that are not in the list are ignored, and counts stop at ItemCountLimit.
		if ( !SendIDList.ContainsKey( sendid ) )
		{
			return;
		}
		if ( SendIDList[sendid] >= ItemCountLimit )
		{
			return;
		}
		SendIDList[sendid] += 1;
		Debug.Log(StringExtensions.Formats("SendIDList[{0}]++;",sendid));

		// The new count is written into the save slot given by KeyToIndex for this key, so the key
		// order has to match the row order that LoadGiftList used to read the counts.
		var sashiData = SaveDataManager.I.GetSaveData<MonitorGiftData>();
		int idx = SendIDList.KeyToIndex( sendid );

		sashiData.Count.SetCount( idx, SendIDList[sendid] );
		SaveDataManager.I.SetSaveData<MonitorGiftData>( sashiData );
	}

	private void AddIntimacyPoint( GiftData data )
	{
		// Rows whose UorG cell matched neither value add no intimacy.
		if ( data.UorGtype == GiftData.UniqOrGene.None )
		{
			return;
		}

		if ( data.UorGtype == GiftData.UniqOrGene.Unique )
		{
			//親密度を上げる
			Singleton<ScenarioMan>.Ins.AddShortIntimacy(AddValueIntimacyUnique);
		}
		else
		{
			//汎用品は不評･･･への影響少
			//親密度を上げる
			Singleton<ScenarioMan>.Ins.AddShortIntimacy(AddValueIntimacyGeneric);
		}
	}

	private void LoadGiftList()
	{
		// SendIDList is not cleared, so on a reload the counts for known IDs are kept and are not
		// read again from the save.
		GiftItemList.Clear();
		GIList_IdxSID.Clear();

		//キャラ切り替え画面により、どちらを読み込むかを変更
		using ( var reader = new System.IO.StreamReader( TextAssetUtility.OpenStream( GetGiftPath() ) ) )
		{
			while ( !reader.EndOfStream )
			{
				int idx = 0;

				var readText = reader.ReadLine();
				string[] strArray = readText.Split( ',' );
				GiftData newData = new GiftData();
				// Column layout: 0 SashiID, 1 itemID, 3 BranchFlag, 4 BranchCount, 5 kind, 6 UorG,
				// 7 liking, 8 acceptance, 9 MotionTable, 10 SendCountFlag, 11 isBathPriority and
				// 12 MonitorQuestID. Column 2 is skipped by the step of 2.
				newData.SashiID = strArray[idx]; idx += 1;    //差し入れID
				newData.itemID = strArray[idx]; idx += 2;     //アイテムID

				newData.BranchFlag = strArray[idx]; idx += 1;  //１種目の差し入れです
				newData.BranchCount = Utility.ParseInt(strArray[idx]); idx += 1; //何個目の差し入れですか
				newData.Kindtype = PerseEnumKind(strArray[idx]); idx += 1; //キー監視差し入れ判定
				newData.UorGtype = PerseEnumUorG(strArray[idx]); idx += 1; //個別か汎用か
				newData.Liketype = PerseEnumLiking(strArray[idx]); idx += 1; //好みかどうか
				newData.Accepttype = PerseEnumAcceptType(strArray[idx]); idx += 1; //受取り方
				newData.MotionTable = strArray[idx]; idx += 1;//もーしょんてーぶる
				newData.SendCountFlag = strArray[idx]; idx += 1; //次差し入れフラグ
				newData.isBathPriority = strArray[idx]; idx += 1;//下着優先フラグ
				newData.MonitorQuestID = strArray[idx];//監視お願いクエストID
				GiftItemList.Add( newData );
			}
		}

		// Saved counts are read by row position i, so reordering the sheet moves the stored counts
		// onto other gifts.
		var sashiData = SaveDataManager.I.GetSaveData<MonitorGiftData>();

		//本来ここで２周読み込む必要はない。
		for ( int i = 0; i < GiftItemList.Count; i++ )
		{
			if ( !GIList_IdxSID.ContainsKey( GiftItemList[i].SashiID ) )
			{
				GIList_IdxSID.Add( GiftItemList[i].SashiID, i );
			}

			if ( !SendIDList.ContainsKey( GiftItemList[i].SashiID ) )
			{
				SendIDList.Add( GiftItemList[i].SashiID, sashiData.Count.GetCount(i) );
			}
		}
	}

	/// <summary>
	/// 差し入れテーブルを読み込みます
	/// </summary>
	private void LoadAcceptTable()
	{
		AcceptTableList.Clear();
		ATList_IdxTID.Clear();

		//キャラ切り替え画面により、どちらを読み込むかを変更
		using ( var reader = new System.IO.StreamReader( TextAssetUtility.OpenStream( GetAcceptPath() ) ) )
		{
			// A line with a non-empty first column starts a new table, and each line, including
			// that one, adds one motion set. For example, the lines T1,a / ,b / T2,c give T1 with
			// sets a and b, and T2 with set c. A finished table is stored when the next one
			// starts, and the last table is stored after the loop.
			MonitoringExcelData.AcceptTable readTable = new MonitoringExcelData.AcceptTable();
			bool IsInitTime = true;
			while ( !reader.EndOfStream )
			{
				int idx = 0;

				var readText = reader.ReadLine();
				string[] strArray = readText.Split( ',' );

				if (strArray[idx].HasValue())
				{
					if (!IsInitTime)
					{
						AcceptTableList.Add(readTable);
					}
					else { IsInitTime = false; }
					readTable = new MonitoringExcelData.AcceptTable();
					readTable.motionTable.TableID = strArray[idx];

					readTable.motionTable.MotionSetTable = new List<MonitoringExcelData.MotionSetInTable>();
				}

				MonitoringExcelData.MotionSetInTable setData = new MonitoringExcelData.MotionSetInTable();

				// Columns read: 1 MotionSetID, 4 TopicCreateProc, 5 TopicHisTweetID, 6
				// TopicMyTweetID, 7 TopicID and 9 NormalTweetID.
				idx += 1; setData.MotionSetID = strArray[idx]; idx += 3;//簡単な言動
				setData.TopicCreateProc = ( Utility.ParseInt(strArray[idx]) ); idx += 1; setData.TopicHisTweetID = strArray[idx]; idx += 1;//発言を行う番号
				setData.TopicMyTweetID = strArray[idx]; idx += 1;//行動前発言番号

				setData.TopicID = strArray[idx]; idx += 2;
				setData.NormalTweetID = strArray[idx];
				readTable.motionTable.MotionSetTable.Add( setData );
			}
			AcceptTableList.Add(readTable);
		}

		for ( int i = 0; i < AcceptTableList.Count; i++ )
		{
			// Dictionary.Add throws if two tables share a TableID.
			ATList_IdxTID.Add( AcceptTableList[i].motionTable.TableID, i );
		}
	}

	private string GetGiftPath()
	{
		// Path is the base path, then CharacterNoNow + 1, then a suffix. For example, a
		// CharacterNoNow of 1 that is not Character.First gives the base path followed by
		// 2_GiftList2. Without MainSystem, index 1 and list 1 are used.
		int charaIdx = (Singleton<MainSystem>.Ins == null) ? 1 : Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		if (Singleton<MainSystem>.Ins == null)
		{
			//テスト遷移用
			return MonitoringBasePath + charaIdx.ToString() + sashiireListPath1;
		}
		if ( Singleton<MainSystem>.Ins.CharacterNoNow == (int)MainSystem.Character.First )
		{
			return MonitoringBasePath + charaIdx.ToString() + sashiireListPath1;
		}
		else
		{
			return MonitoringBasePath + charaIdx.ToString() + sashiireListPath2;
		}
	}

	private string GetAcceptPath()
	{
		// Same rule as GetGiftPath, with the tsm table suffixes.
		int charaIdx = (Singleton<MainSystem>.Ins == null) ? 1 : Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		if (Singleton<MainSystem>.Ins == null)
		{
			//テスト遷移用
			return MonitoringBasePath + charaIdx.ToString() + tsmtableListPath1;

		}
		if ( Singleton<MainSystem>.Ins.CharacterNoNow == (int)MainSystem.Character.First )
		{
			return MonitoringBasePath + charaIdx.ToString() + tsmtableListPath1;
		}
		else
		{
			return MonitoringBasePath + charaIdx.ToString() + tsmtableListPath2;
		}
	}
	private GiftData.kind PerseEnumKind( string text )
	{
		// Exact text match; anything else, including an empty cell, gives the None value.
		GiftData.kind retKind = GiftData.kind.None;
		if ( text == "キー" ) { retKind = GiftData.kind.Key; }
		else if ( text == "監視" ) { retKind = GiftData.kind.Monitor; }
		else if ( text == "差し入れ" ) { retKind = GiftData.kind.Gift; }

		return retKind;
	}
	private GiftData.UniqOrGene PerseEnumUorG( string text )
	{
		GiftData.UniqOrGene retUoG = GiftData.UniqOrGene.None;
		if ( text == "個別" ) { retUoG = GiftData.UniqOrGene.Unique; }
		else if ( text == "汎用" ) { retUoG = GiftData.UniqOrGene.General; }

		return retUoG;
	}
	private GiftData.liking PerseEnumLiking( string text )
	{
		GiftData.liking retLiking = GiftData.liking.None;
		if ( text == "好き" ) { retLiking = GiftData.liking.Like; }
		else if ( text == "嫌い" ) { retLiking = GiftData.liking.Dislike; }
		else if ( text == "普通" ) { retLiking = GiftData.liking.Normal; }
		return retLiking;
	}
	private GiftData.AcceptanceType PerseEnumAcceptType( string text )
	{
		GiftData.AcceptanceType retAcceptType = GiftData.AcceptanceType.N;
		if ( text == "A" ) { retAcceptType = GiftData.AcceptanceType.A; }
		else if ( text == "B" ) { retAcceptType = GiftData.AcceptanceType.B; }
		else if ( text == "C" ) { retAcceptType = GiftData.AcceptanceType.C; }
		return retAcceptType;
	}


	/// <summary>
	/// 差し入れ関係の保存情報を読み込みます
	/// </summary>
	private void LoadSaveData()
	{
		var sashiData = SaveDataManager.I.GetSaveData<MonitorGiftData>();

		RequestGiftID = sashiData.RequestGiftID;
		IsBathPriority = sashiData.IsBathPriority;
		CurrentUnderwearItemID = sashiData.CurrentUnderwearItemID;

		// Running flags are derived from the restored values, so a request that was pending at
		// save time comes back marked as running.
		IsRunningGiftEvent = RequestGiftID.HasValue();
		IsRunningBathEvent = IsBathPriority;
	}

	/// <summary>
	/// 差し入れ関係の情報を保存を行います
	/// </summary>
	public static void SaveInfo()
	{
		// Static so it can be called without an instance; it returns without saving when either
		// singleton is missing.
		if ( SaveDataManager.I == null )
		{
			return;
		}
		if ( Singleton<MonitoringGiftList>.Ins == null )
		{
			return;
		}

		var sashiData = SaveDataManager.I.GetSaveData<MonitorGiftData>();
		var sashiiresouce = Singleton<MonitoringGiftList>.Ins;
		sashiData.RequestGiftID = sashiiresouce.RequestGiftID;
		sashiData.IsBathPriority = sashiiresouce.IsBathPriority;
		// Reads the property, so the default underwear ID is stored when none was set. Send counts
		// are not written here; IncrementSendCount saves them.
		sashiData.CurrentUnderwearItemID = sashiiresouce.CurrentUnderwearItemID;

		SaveDataManager.I.SetSaveData<MonitorGiftData>( sashiData );
	}
}
