/*
 * Singleton that owns two dictionaries of SaveSets keyed by save-data type. System data is loaded
 * once in Awake, and in-game data is built for the selected character by LoadInGameData.
 * _TypeIsSystemDictionary routes each type to its dictionary, so a type can be used only after its
 * dictionary is registered. GetSaveData hands out a copy. Callers edit the copy and return it
 * through SetSaveData, which marks it updated and sets a manager-wide dirty flag. SaveAll then
 * writes each updated set, and the scene save hooks call SaveAll, some of them skipping it while
 * tutorial saving is unfinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Preference;
using SaveUtil;
using UnityEngine;

/// <summary>
/// セーブデータ管理。
/// シングルトン
/// </summary>
public class SaveDataManager : Singleton<SaveDataManager>
{
    public const string DEFAULT_SYSTEM_NAME = "System";
    
    /// <summary>
    /// The getter clamps the stored value to 0 to 1 on every read, so a value of 1.5 reads back as
    /// 1. ResetRate sets it to 0 and FinishInit sets it to 1.
    /// </summary>
    public float InitRate
    {
        get
        {
            _InitRate = Mathf.Clamp01(_InitRate);
            return _InitRate;
        }
        set
        {
            _InitRate = value;
        }
    }
    
    /// <summary>
    /// Returns false, so every _Proc timing call guarded by it is skipped.
    /// </summary>
    public bool __IsCheckProcess
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Set by Init from Awake and replaced by RefleshAllSaveData. SaveAll iterates it directly, so
    /// Awake must have run first.
    /// </summary>
    private SystemSaveDictionary _SystemSave; // ゲーム全体の保存
    /// <summary>
    /// Null until Init receives a character dictionary. Load and SaveAll skip it while it is null.
    /// </summary>
    private InGameSaveDictionary _InGameSave; // ゲーム中の保存
    /// <summary>
    /// Set by SetSaveData and cleared when SaveAll finishes. While it is false, SaveAll writes
    /// nothing.
    /// </summary>
    private bool _IsUpdate = false;
    /// <summary>
    /// True only while SaveAll's save loops are running.
    /// </summary>
    private bool _IsNowSaving = false;
    private float _InitRate = 0f;
    /// <summary>
    /// Callbacks added through RegistrationFlushAction and run by Flush, which also removes null
    /// entries.
    /// </summary>
    private List<Action> _FlushList = new List<Action>();
    /// <summary>
    /// Maps each registered type to true for the system dictionary or false for the in-game one. A
    /// missing type makes GetSaveDataDictionary log an error and return null.
    /// </summary>
    private Dictionary<Type, bool> _TypeIsSystemDictionary = new Dictionary<Type, bool>();

    /// <summary>
    /// インスタンス
    /// </summary>
    public new static SaveDataManager I
    {
        // Returns Ins as it is, including null, so callers must check the result.
        get
        {
            // シリアライズがされたタイミングで一瞬Instが消えてnullになるのでその対策

            if(Ins == null)
            {
                return null;
            }
            return Ins;
        }
    }

    private CheckProcessTime _Proc = new CheckProcessTime();

    /// <summary>
    /// 起動時
    /// </summary>
    private void Awake()
    {
        // Only the singleton instance carries on. A duplicate component destroys itself before it
        // loads anything.
        if (this != Ins)
        {
            Destroy(this);
            return;
        }

        // システムセーブは最初から全部ロード
        SystemSaveDictionary systemDictionary = new SystemSaveDictionary(DEFAULT_SYSTEM_NAME);
        // Init keeps this as _SystemSave because its runtime type is exactly SystemSaveDictionary.
        Init(systemDictionary);

        foreach (var pair in systemDictionary.Dict)
        {
            // Registers every system type now, so GetSaveData can route them before any in-game
            // data exists.
            _TypeIsSystemDictionary.AddOrUpdate(pair.Key, true);
        }

        // At this point _InGameSave is still null, so only system sets are read.
        Load();
    }

    /// <summary>
    /// Calls Load on every set in whichever dictionaries are set. Each set is overwritten from
    /// prefs only when its version check passes and its key exists. LoadInGameData also calls this,
    /// so system sets are re-read from prefs at that point too.
    /// </summary>
    private void Load()
    {
        if(__IsCheckProcess) _Proc.Begin();

        if (_SystemSave != null)
        {
            // システムセーブデータのロード
            foreach (var set in _SystemSave.Dict)
            {
                set.Value.Load();
            }
        }

        if (_InGameSave != null)
        {
            // インゲームセーブデータのロード
            foreach (var set in _InGameSave.Dict)
            {
                set.Value.Load();
            }
        }

        if (__IsCheckProcess) _Proc.End("セーブデータロード時間");
    }

    /// <summary>
    /// SaveWatcherから初期化処理：初期化して中でロードする
    /// </summary>
    /// <param name="dict"></param>
    public void Init(SaveDictionaryBase dict)
    {
        if(__IsCheckProcess) _Proc.Begin();

        // Compares exact types, so a subclass of either dictionary type matches neither branch and
        // is ignored.
        if (dict.GetType() == typeof(SystemSaveDictionary))
        {
            _SystemSave = (SystemSaveDictionary)dict;
            if (__IsCheckProcess) _Proc.End("システムセーブデータMng初期化時間");
        }
        else if (dict.GetType() == typeof(InGameSaveDictionary))
        {
            _InGameSave = (InGameSaveDictionary)dict;
            if (__IsCheckProcess) _Proc.End("インゲームセーブデータMng初期化時間");
        }
    }

    /// <summary>
    /// チュートリアルを実行したことを保存する処理をしてもいいか
    /// </summary>
    private bool IsCheckTutorialSave()
    {
        // Returns true when callers should skip saving: while Tutorial.IsTutorialSaveEnd is false,
        // or while TutorialMan reports a tutorial operation in progress.
        var t = GetSaveData<Save.Tutorial>();
        // チュートリアルを見てたら保存しない
        if (!t.IsTutorialSaveEnd)
        {
            return true;
        }
        // チュートリアル実行中にリフレッシュが入った場合保存しない
        if (Singleton<TutorialMan>.Ins.IsExecTutorialOperationType())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks _SystemSave or _InGameSave from the stored flag for the type. Callers use .Dict on the
    /// result straight away, so the type must already be registered.
    /// </summary>
    private SaveDictionaryBase GetSaveDataDictionary(Type t)
    {
        // 戻り
        if (!_TypeIsSystemDictionary.ContainsKey(t))
        {
            Debug.LogError("SaveDataMng.cs: Key【" + t.ToString() + "】は登録されていません。");
            return null;
        }

        SaveDictionaryBase dict = null;
        if (_TypeIsSystemDictionary[t])
        {
            dict = _SystemSave;
        }
        else
        {
            dict = _InGameSave;
        }
        return dict;
    }

    /// <summary>
    /// インゲームデータのみロードする
    /// </summary>
    public void LoadInGameData()
    {
        // キャラに振り分けた保存先を作ってから初期化
        var data = GetCharacterDictionary();
        // Init replaces _InGameSave, and then the loop registers the character's types as in-game
        // before Load reads them.
        Init(data);
        foreach (var pair in data.Dict)
        {
            _TypeIsSystemDictionary.AddOrUpdate(pair.Key, false);
        }

        Load();
    }

    /// <summary>
    /// Builds the in-game dictionary for the selected character. CharacterNoNow is clamped to 0 to
    /// 2, so a stored 5 becomes 2 and -1 becomes 0. The enum name of the result is used as the key,
    /// and each call constructs a new instance.
    /// </summary>
    public InGameSaveDictionary GetCharacterDictionary()
    {
        var sys = GetSaveData<Save.SystemData>();
        int c = Mathf.Clamp(sys.CharacterNoNow, 0, 2);
        var chara = (UIDef.Chara)c;
        var key = chara.ToString();
        InGameSaveDictionary charaDict = new InGameSaveDictionary(key);
        return charaDict;
    }

    /// <summary>
    /// 登録されたコールバック関数を実行する
    /// </summary>
    private void Flush()
    {
        // The loop walks backwards so that RemoveAt on a null entry does not shift entries still
        // to be visited. Non-null callbacks run from the last registered to the first.
        if (__IsCheckProcess) _Proc.Begin();

        // 後ろから削除していく
        for (int i = _FlushList.Count - 1; i >= 0; --i)
        {
            // 削除
            if (_FlushList[i] == null)
            {
                _FlushList.RemoveAt(i);
                continue;
            }

            // 各種コールバック関数
            _FlushList[i]();
        }

        if (__IsCheckProcess) _Proc.End("コールバック実行時間");
    }

    /// <summary>
    /// コールバックの登録
    /// </summary>
    public void RegistrationFlushAction(Action callback)
    {
        _FlushList.AddUnique(callback);
    }


    /// <summary>
    /// 【セーブデータ取得】
    /// </summary>
    public T GetSaveData<T>() where T : SaveDataBase
    {
        // 型
        Type t = typeof(T);

        // 戻り
        var set = GetSaveDataDictionary(t);
        var dict = set.Dict;
        if (!dict.ContainsKey(t))
        {
            return null;
        }

        // SaveDataBase.Clone uses MemberwiseClone, so plain fields are copied but lists and
        // counter objects are shared with the stored data. IsUpdate is copied as well. A type not
        // in its dictionary returns null instead.
        var clone = (T)dict[t].SaveData.Clone();
        return clone;
    }
    /// <summary>
    /// 【セーブデータ格納】
    /// </summary>
    public void SetSaveData<T>(T savedata) where T : SaveDataBase
    {
        // 型
        Type t = typeof(T);

        // 型不一致なら
        if (savedata.GetType() != t)
        {
            // 警告
            Debug.LogError("SaveDataManager.cs: 値の型と保存したい方が違います");
        }

        // データ更新
        var set = GetSaveDataDictionary(t);
        // A value whose runtime type differs from T is logged but still stored under T's key.
        var dict = set.Dict;
        if (!dict.ContainsKey(t))
        {
            // 該当のKeyがない
            return;
        }
        // Stores the caller's instance itself, so any edits made to it before the next save are
        // written too.
        dict[t].SaveData = savedata;
        dict[t].SaveData.IsUpdate = true;
        // The per-set flag decides which sets SaveSet.Save writes. This manager-wide flag decides
        // whether SaveAll runs at all.
        _IsUpdate = true;
    }

    /// <summary>
    /// メインメニューでの保存処理
    /// </summary>
    public void SaveMainMenu()
    {
        // This tutorial gate is shared only by SaveMainMenu, SaveTimeZoneChange and
        // SaveMessageEnd.
        if (IsCheckTutorialSave()) return;
        SaveAll();
    }
    /// <summary>
    /// 時間帯が変化した際の保存処理
    /// </summary>
    public void SaveTimeZoneChange()
    {
        if (IsCheckTutorialSave()) return;
        // サブイベントの周期で時間帯が変化したときは保存したい
        SaveAll();
    }
    /// <summary>
    /// メッセージ終了時の保存処理
    /// </summary>
    public void SaveMessageEnd()
    {
        if (IsCheckTutorialSave()) return;
        SaveAll();
    }
    /// <summary>
    /// 夢遭遇の保存処理
    /// </summary>
    public void SaveDream()
    {
        // No tutorial gate here. As with every hook, nothing is written unless SetSaveData has run
        // since the last SaveAll.
        SaveAll();
    }
    /// <summary>
    /// 次ページの通知を保存
    /// </summary>
    public void SaveNextNotice()
    {
        SaveAll();
    }
    /// <summary>
    /// 待機モード or エンドレススタート時の保存
    /// </summary>
    public void SaveStartWaitOrEndlessMode()
    {
        SaveAll();
    }

    /// <summary>
    /// シナリオ移行時に呼ばれるメソッド
    /// </summary>
    public void SaveScenarioChange()
    {
        SaveAll();
    }

    /// <summary>
    /// セーブタグを指定したセーブデータを【個別に】セーブする
    /// </summary>
    public void Save<T>() where T : SaveDataBase
    {
        // Bypasses _IsUpdate, but SaveSet.Save still returns early when that set's own IsUpdate is
        // false.
        Type t = typeof(T);
        Save(t);
    }

    /// <summary>
    /// インスタンスが指定したセーブデータを【個別に】セーブする
    /// </summary>
    private void Save(Type t)
    {
        var set = GetSaveDataDictionary(t);
        var dict = set.Dict;
        // A registered type that is missing from its dictionary returns quietly without saving.
        if (!dict.ContainsKey(t))
        {
            return;
        }

        if (__IsCheckProcess) _Proc.Begin();
        dict[t].Save();
        if (__IsCheckProcess) _Proc.End("【" + t.ToString() + "】セーブ時間");
    }

    /// <summary>
    /// 全てのセーブデータをセーブする
    /// </summary>
    public void SaveAll()
    {
        // 更新していなければしない
        if (!_IsUpdate) return;

        // System sets are saved first and in-game sets second, each in the dictionary's
        // enumeration order.
        _IsNowSaving = true;

        // 順番がなければ作成時の登録順
        foreach (var pair in _SystemSave.Dict)
        {
            Type type = pair.Key;
            Save(type);
        }

        if (_InGameSave != null)
        {
            // 順番がなければ作成時の登録順
            foreach (var pair in _InGameSave.Dict)
            {
                Type type = pair.Key;
                Save(type);
            }
        }

        _IsNowSaving = false;

        Debug.Log(("SaveDataManager.cs").Cyan() + ":" + "Save Complete".Cyan());

        // Cleared only after both loops finish. If a save throws, the flag stays set and the next
        // SaveAll tries again.
        _IsUpdate = false;
    }

    /// <summary>
    /// インスタンスが残っていた場合は再ロード
    /// デバッグ用
    /// </summary>
    public static void RefleshAllSaveData(bool isSystem, bool isInGame, bool isFileSave = true)
    {
        // Resets InitRate to 0 first, so it reads 0 until the in-game coroutine reaches
        // FinishInit.
        if(Ins != null)
        {
            Ins.ResetRate();
        }

        if (isSystem)
        {
            // Creates a new system dictionary and writes every set in it to prefs. It is then
            // handed to Init, which replaces _SystemSave.
            SystemSaveDictionary systemDictionary = new SystemSaveDictionary(DEFAULT_SYSTEM_NAME);

            CheckProcessTime procSys = new CheckProcessTime();
            foreach (var set in systemDictionary.Dict)
            {
                if ((Ins != null) && Ins.__IsCheckProcess) procSys.Begin();

                // Forced on because SaveSet.Save returns without writing while IsUpdate is false.
                set.Value.SaveData.IsUpdate = true;
                set.Value.Save(); // これが実行可能ということはファイルは存在している
                if ((Ins != null) && Ins.__IsCheckProcess) procSys.End("【" + set.Key.ToString() + "】セーブ時間");
            }

            if (Ins != null)
            {
                Ins.Init(systemDictionary);
            }
        }

        if (isInGame)
        {
            if (Ins != null)
            {
                // StartCoroutine runs the coroutine up to its first yield. With isFileSave true,
                // Flush below runs before any in-game set is written. With false, FinishInit
                // completes before this call returns.
                Ins.StartCoroutine(Ins.InitializeLoadCoroutine(isFileSave));
            }
        }

        if(Ins != null)
        {
            // Runs the registered callbacks whichever parts were reset.
            Ins.Flush();
        }
    }

    public void ResetRate()
    {
        InitRate = 0f;
    }
    /// <summary>
    /// Installs a new character dictionary and marks every set dirty. When isFileSave is true, it
    /// saves one set per frame and then calls FinishInit.
    /// </summary>
    private IEnumerator InitializeLoadCoroutine(bool isFileSave)
    {
        var data = GetCharacterDictionary();
        Ins.Init(data);
        foreach (var set in data.Dict)
        {
            set.Value.SaveData.IsUpdate = true;
            if (isFileSave)
            {
                // データがない場合に結合するとエラーなので
                yield return null;
                set.Value.Save();
            }
        }

        // FinishInit calls LoadInGameData, which builds another character dictionary and loads it
        // from prefs, replacing the one just handled.
        FinishInit();

        yield return null;
    }

    public void FinishInit()
    {
        // InitRate reaches 1 before the in-game data is reloaded.
        InitRate = 1f;

        Ins.LoadInGameData();
    }
}
