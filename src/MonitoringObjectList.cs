/*
 * Loads the display conditions for room objects of the current character from two comma-separated
 * text assets, indexed by prefab ID. Start builds ObjectDataBase and then ODBIndex, so GetData
 * only works after Start has run. Each ObjectData decides whether its prefab should exist from
 * monitor quest completion, or from whether its item has been sent through MonitoringGiftList.
 */
using UnityEngine;
using System.Collections.Generic;

[DefaultExecutionOrder(-1)] // RoomObject の Start より先にテーブルを読む
public class MonitoringObjectList : Singleton<MonitoringObjectList>
{
	/// <summary>
	/// Quest marks rows from the object sheet; Standing and Motion come from the etc sheet.
	/// </summary>
	public enum ItemType
	{
		Quest = 0,
		Standing,
		Motion,
	}

	/// <summary>
	/// Bit values are Bathroom 1, Desk 2 and Bed 4. For example, filled bathroom and desk cells
	/// give a CameraFlag of 3.
	/// </summary>
	public enum CameraDispedFlag
	{
		Bathroom = 1 << 0,
		Bed = 1 << 2,
		Desk = 1 << 1,
	}

	[System.Serializable]
	public class ObjectData
	{
		//条件一致ならば消し込み、生成の起動が行われる。

		public ItemType type;
		//オブジェクト側が持つ生成と消滅を決定する変数
		//これは常時生成を可能にする。
		public string PrefabID;

		//監視クエスト前提条件でのオブジェクトON･OFF
		//オブジェクトONになる監視クエストID
		public string DispOnFlag_Q;
		//オブジェクトOFFになる監視クエストID
		public string DispOffFlag_Q;

		//シナリオフラグ前提条件でのオブジェクトON･OFF
		//オブジェクトONになるシナリオIDメモ
		public string DispOnFlag_S;
		//オブジェクトOFFになるシナリオIDメモ
		public string DispOffFlag_S;

		//エリアに立つ場合：トピック生成タイミング
		public string TopicTiming;
		//エリアに立つ場合：入手できるSMSID
		public string TopicGetTweet;

		//エリアに立つ場合：トピックID
		public string TopicID;

		//映像の撮影範囲どこ?
		public uint CameraFlag;

		/// <summary>
		/// True when column 16 holds the circle mark; IsCreate then depends on IsSent(ItemID).
		/// </summary>
		public bool HasCheckItemID;
		public string ItemID;

		/// <summary>
		/// All three topic fields must be non-empty.
		/// </summary>
		public bool HasTopic()
		{
			if (!TopicTiming.HasValue()) { return false; }
			if (!TopicID.HasValue()) { return false; }
			if (!TopicGetTweet.HasValue()) { return false; }
			return true;
		}

		private bool IsAllTermEmpty()
		{
			//モニター関連の記述があればfalse
			if (DispOnFlag_Q.HasValue()) { return false; }
			else if (DispOffFlag_Q.HasValue()) { return false; }


			return true;
		}

		public bool IsCreate()
		{
			//監視経由時の処理
			if (DispOnFlag_Q.HasValue() || DispOffFlag_Q.HasValue())
			{
				return IsCreateFromMonitorQuest();
			}

			//アイテムを送っていれば表示する
			if (HasCheckItemID)
			{
				return IsCreateFromIsSend();
			}
			return true;
		}

		public bool IsDestroy()
		{
			//監視経由時の処理
			if (DispOnFlag_Q.HasValue() || DispOffFlag_Q.HasValue())
			{
				return IsDestroyFromMonitorQuest();
			}

			return false;
		}


		//基本的にはタイミングの進行で動かすものだが、２週目以降を考慮し
		//生成タイミングでも確認を行うようにしておく。
		private bool IsCreateFromMonitorQuest()
		{
			//OffQuestが設定されていない場合：監視クエストクリアでオブジェクトを生成する
			if (!DispOffFlag_Q.HasValue())
			{
				if (Singleton<MonitorQuestMan>.Ins.IsComplete(DispOnFlag_Q))
				{
					return true;
				}
				else { return false; }
			}
			//OnQuestが設定されていない場合：監視クエストクリアでオブジェクトを破棄する
			else if (!DispOnFlag_Q.HasValue())
			{
				if (!Singleton<MonitorQuestMan>.Ins.IsComplete(DispOffFlag_Q))
				{
					return true;
				}
				else { return false; }
			}
			//通常通りのオン･オフ運用
			else
			{
				bool onflg = Singleton<MonitorQuestMan>.Ins.IsComplete(DispOnFlag_Q);
				bool offflg = Singleton<MonitorQuestMan>.Ins.IsComplete(DispOffFlag_Q);
				//オンフラグを満たし ＆ オフフラグを満たしていない
				if (onflg && !offflg)
				{
					return true;
				}
				else { return false; }
			}
		} 

		private bool IsCreateFromScenarioEvent()
		{
			//OffFlagが設定されていない場合：シナリオ完了でオブジェクトを生成する
			if (!DispOffFlag_S.HasValue())
			{
				if (Singleton<ScenarioMan>.Ins.GetFlagState(DispOnFlag_S) == ScenarioMan.FlagProgress.Completed)
				{
					return true;
				}
				else { return false; }
			}
			//OnFlagが設定されていない場合：シナリオ完了でオブジェクトを破棄する
			else if (!DispOnFlag_S.HasValue())
			{
				if (Singleton<ScenarioMan>.Ins.GetFlagState(DispOffFlag_S) != ScenarioMan.FlagProgress.Completed)
				{
					return true;
				}
				else { return false; }
			}
			//通常通りのオン･オフ運用
			else
			{
				bool onflg = Singleton<ScenarioMan>.Ins.GetFlagState(DispOnFlag_S) == ScenarioMan.FlagProgress.Completed;
				bool offflg = Singleton<ScenarioMan>.Ins.GetFlagState(DispOffFlag_S) == ScenarioMan.FlagProgress.Completed;
				//オンフラグを満たし ＆ オフフラグを満たしていない
				if (onflg && !offflg)
				{
					return true;
				}
				else { return false; }
			}
		}

		private bool IsCreateFromIsSend()
		{
			return Singleton<MonitoringGiftList>.Ins.IsSent(ItemID);
		}



		//基本的にはタイミングの進行で動かすものだが、２週目以降を考慮し
		//生成タイミングでも確認を行うようにしておく。
		private bool IsDestroyFromMonitorQuest()
		{
			//OffQuestが設定されていない場合：監視クエストを満たしていなければオブジェクトを破棄する
			if (!DispOffFlag_Q.HasValue())
			{
				if (!Singleton<MonitorQuestMan>.Ins.IsComplete(DispOnFlag_Q))
				{
					return true;
				}
				else { return false; }
			}
			//OnQuestが設定されていない場合：監視クエストクリアでオブジェクトを破棄する
			else if (!DispOnFlag_Q.HasValue())
			{
				if (Singleton<MonitorQuestMan>.Ins.IsComplete(DispOffFlag_Q))
				{
					return true;
				}
				else { return false; }
			}
			//通常通りのオン･オフ運用
			else
			{
				bool onflg = Singleton<MonitorQuestMan>.Ins.IsComplete(DispOnFlag_Q);
				bool offflg = Singleton<MonitorQuestMan>.Ins.IsComplete(DispOffFlag_Q);
				//オンフラグを満たしていない、またはオフフラグを満たしている
				if (!onflg || offflg)
				{
					return true;
				}
				else { return false; }
			}
		}

		private bool IsDestroyFromScenarioEvent()
		{
			//OffFlagが設定されていない場合：シナリオ未完了ならオブジェクトを破棄する
			if (!DispOffFlag_S.HasValue())
			{
				if (Singleton<ScenarioMan>.Ins.GetFlagState(DispOnFlag_S) != ScenarioMan.FlagProgress.Completed)
				{
					return true;
				}
				else { return false; }
			}
			//OnFlagが設定されていない場合：シナリオ完了でオブジェクトを破棄する
			else if (!DispOnFlag_S.HasValue())
			{
				if (Singleton<ScenarioMan>.Ins.GetFlagState(DispOffFlag_S) == ScenarioMan.FlagProgress.Completed)
				{
					return true;
				}
				else { return false; }
			}
			//通常通りのオン･オフ運用
			else
			{
				bool onflg = Singleton<ScenarioMan>.Ins.GetFlagState(DispOnFlag_S) == ScenarioMan.FlagProgress.Completed;
				bool offflg = Singleton<ScenarioMan>.Ins.GetFlagState(DispOffFlag_S) == ScenarioMan.FlagProgress.Completed;
				//オンフラグを満たしていない、またはオフフラグを満たしている
				if (!onflg || offflg)
				{
					return true;
				}
				else { return false; }
			}
		}

	}


	/// <summary>
	/// Object sheet rows come first, followed by etc sheet rows.
	/// </summary>
	public List<ObjectData> ObjectDataBase;
	private Dictionary<string, int> ODBIndex;

	// Use this for initialization
	public void Awake()
	{
		if ( this != Singleton<MonitoringObjectList>.Ins )
		{
			Destroy( this.gameObject );
			return;
		}
	}
	void Start()
	{
		// Loading happens in Start, which DefaultExecutionOrder(-1) runs ahead of scripts at the
		// default order.
		ObjectDataBase = new List<ObjectData>();
		LoadExcelObjectData();
		LoadExcelObjectData_Etc();
		ODBIndex = new Dictionary<string, int>();
		for (int i = 0; i < ObjectDataBase.Count; i++)
		{
			// When prefab IDs repeat, the first row wins, so an object sheet row beats an etc row
			// with the same prefab.
			if (ODBIndex.ContainsKey(ObjectDataBase[i].PrefabID))
			{
				continue;
			}
			ODBIndex.Add(ObjectDataBase[i].PrefabID, i);
		}
	}

	//Excelの読み込み
	void LoadExcelObjectData()
	{
		string visiblePath = GetObjectDataPath();

		using ( var reader = new System.IO.StreamReader( TextAssetUtility.OpenStream( visiblePath ) ) )
		{
			while ( !reader.EndOfStream )
			{
				var readText = reader.ReadLine();
				string[] strArray = readText.Split( ',' );
				ObjectData readdata = new ObjectData();
				// Every row of this sheet is a Quest row; lines with an empty first column are
				// skipped. Kept lines need at least 18 columns.
				readdata.type = ItemType.Quest;

				readdata.PrefabID = strArray[0];
				if ( !readdata.PrefabID.HasValue() ) { continue; }

				readdata.DispOnFlag_Q = strArray[5];
				readdata.DispOffFlag_Q = strArray[6];

				readdata.DispOnFlag_S = strArray[7];
				readdata.DispOffFlag_S = strArray[8];

				readdata.TopicTiming = strArray[9];
				readdata.TopicGetTweet = strArray[10];
				readdata.TopicID = strArray[11];

				readdata.CameraFlag = 0;
				// Any non-empty text in columns 13 to 15 sets the bathroom, bed and desk bits.
				if (strArray[13].HasValue())
				{
					readdata.CameraFlag |= (uint)CameraDispedFlag.Bathroom;
				}
				if (strArray[14].HasValue())
				{
					readdata.CameraFlag |= (uint)CameraDispedFlag.Bed;
				}
				if (strArray[15].HasValue())
				{
					readdata.CameraFlag |= (uint)CameraDispedFlag.Desk;
				}

				readdata.HasCheckItemID = strArray[16] == "○";
				readdata.ItemID = strArray[17];
				ObjectDataBase.Add( readdata );
			}
		}
	}

	private string GetObjectDataPath()
	{
		//チュートリアル後の味方への切り替え画面に遷移した際の参照データを切り分けます。
		if ( Singleton<MainSystem>.Ins.CharacterNoNow == (int)MainSystem.Character.First )
		{
			return "Data/04Monitoring/MonitoringObjectList1_object";    //シート上にて使用データを切り替える。
		}
		else
		{
			return "Data/04Monitoring/MonitoringObjectList2_object";    //シート上にて使用データを切り替える。
		}
	}
	void LoadExcelObjectData_Etc()
	{
		string visiblePath = GetEtcDataPath();

		using ( var reader = new System.IO.StreamReader( TextAssetUtility.OpenStream( visiblePath ) ) )
		{
			while ( !reader.EndOfStream )
			{
				var readText = reader.ReadLine();
				string[] strArray = readText.Split(',');
				string type = strArray[0];
				//何も設定されて『いない』場合は何もなしで返す
				if (!type.HasValue()) { continue; }

				string itemID = strArray[1];
				//何も設定されて『いない』場合は何もなしで返す
				if (!itemID.HasValue()) { continue; }

				string prefab = strArray[2];
				//何も設定されて『いない』場合は何もなしで返す
				if (!prefab.HasValue()) { continue; }
				ObjectData newdata = new ObjectData();
				// Any type text other than the two known values leaves type at its default, Quest.
				if (type == "常時表示")
				{
					newdata.type = ItemType.Standing;
				}
				else if (type == "特定モーション時出現")
				{
					newdata.type = ItemType.Motion;
				}

				newdata.ItemID = itemID;
				newdata.PrefabID = prefab;

				ObjectDataBase.Add(newdata);
			}
		}
	}
	private string GetEtcDataPath()
	{
		//チュートリアル後の味方への切り替え画面に遷移した際の参照データを切り分けます。
		if (Singleton<MainSystem>.Ins.CharacterNoNow == (int)MainSystem.Character.First)
		{
			return "Data/04Monitoring/MonitoringObjectList1_etc";    //シート上にて使用データを切り替える。
		}
		else
		{
			return "Data/04Monitoring/MonitoringObjectList2_etc";    //シート上にて使用データを切り替える。
		}
	}
	public ObjectData GetData( string prefabID )
	{
		// An empty or unknown ID gets a new ObjectData with all default fields rather than null.
		if ( prefabID.HasValue() && ODBIndex.ContainsKey( prefabID ) )
		{
			return ObjectDataBase[ODBIndex[prefabID]];
		}

		//「何でもなし」の状態で返答する。
		return new ObjectData();
	}
}
