/*
 * Plays background music, sound effects and voice lines through pools of child player objects that
 * feed three mixer groups. Awake loads three comma-separated tables (type defines, BGM commands
 * and SE commands) and preloads the SE clips flagged for it. Start copies the option volumes into
 * the mixer and fills the pools. Static request methods turn a numeric id into a command row; rows
 * with a sound group go to the command dispatchers, and other rows go to an idle or
 * already-playing player. Each frame, Update rebuilds the list of playing BGM names, trims surplus
 * idle players and pushes any changed option volumes to the mixer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using UnityEngine.Audio;
using AB;

//------------------------------------------------------
// サウンドマネージャ
//------------------------------------------------------
public class SoundMan : Singleton<SoundMan>, INonPause
{
	/// <summary>
	/// Set by _Pause and cleared by _Resume; each returns early when the flag already holds the
	/// wanted value, so a repeated call does nothing.
	/// </summary>
	public bool _IsPaused;

	#region メンバ変数
	//------------------------------------------------------
	// 変数
	//------------------------------------------------------
	// ミキサー
	[SerializeField] AudioMixer mixer;
	// ミキサーグループ
	[SerializeField] AudioMixerGroup amgBGM;
	[SerializeField] AudioMixerGroup amgSE;
	[SerializeField] AudioMixerGroup amgVoice;
	// ボリューム設定用
	private int VolNumBGM;
	private int VolNumSE;
	private int VolNumVoice;
	private bool MuteBGM;
	private bool MuteSE;
	private bool MuteVoice;

	// ボリュームDefine
	private readonly float[] VolDBDefine = {
		-80.0f,
		-16.0f,
		-12.0f,
		-8.0f,
		-4.0f,
		0.0f
	};
	/// <summary>
	/// Voice levels sit one step louder than the BGM/SE table and top out at +4 dB at level 5.
	/// </summary>
	private readonly float[] VolDBDefineVoice = {
		-80.0f,
		-12.0f,
		-8.0f,
		-4.0f,
		0.0f,
		4.0f
	};


	// 子のTiransform
	private Transform _transform_this;
	private Transform _transform_BGM;
	private Transform _transform_SE;
	private Transform _transform_Voice;

	// プーリングしておくプレイヤー数
	private int MaxBGM = 5;
	private int MaxSE = 10;
	private int MaxVoice = 5;

	// リクエスト可能なプレイヤー
	public bool IsPlayVoice;
	/// <summary>
	/// Blocks a second sample voice until _StopSampleVoice or CallBack_VoiceEndSample clears it.
	/// </summary>
	private bool _IsPlaySampleVoice;

	#region コントローラ
	// コントローラ格納Deque

	private VoiceController _SampleVoiceController;

	private List<BGMController> BGMs = new List<BGMController>();
	private List<SEController> SEs = new List<SEController>();
	private List<VoiceController> Voices = new List<VoiceController>();

	/// <summary>
	/// Names of BGM players that are neither idle nor ending, rebuilt every frame and after each
	/// BGM request; _RequestBGM reads it to drop duplicate plays.
	/// </summary>
	public List<string> PlayingBGMs = new List<string>();

	// ボイスリクエストCallBack
	private System.Action _VoiceEndCallBack;
	#endregion
	#endregion

	#region プロパティ
	// transform
	private Transform transform_this{ get{ 
			// Caches this object's Transform on first use.
			_transform_this = _transform_this ?? GetComponent<Transform>();
			return _transform_this;}}
	/// <summary>
	/// Lazily finds the child named "BGM", or creates it under this object if absent, so the pool
	/// parent exists whatever the scene holds; the SE and Voice properties follow the same pattern.
	/// </summary>
	private Transform transform_BGM {
		get{ if(_transform_BGM == null){
				Transform t_cache = transform_this.FindChild("BGM");
				if (t_cache == null) {
					t_cache = new GameObject ("BGM").GetComponent<Transform> ();
					t_cache.SetParent (transform_this);
				}
				_transform_BGM = t_cache;
			}
			return _transform_BGM;}}

	private Transform transform_SE{
		get{ if(_transform_SE == null){
				Transform t_cache = transform_this.FindChild("SE");
				if (t_cache == null) {
					t_cache = new GameObject ("SE").GetComponent<Transform> ();
					t_cache.SetParent (transform_this);
				}
				_transform_SE = t_cache;
			}
			return _transform_SE;}}
	private Transform transform_Voice{
		get{ if(_transform_Voice == null){
				Transform t_cache = transform_this.FindChild("Voice");
				if (t_cache == null) {
					t_cache = new GameObject ("Voice").GetComponent<Transform> ();
					t_cache.SetParent (transform_this);
				}
				_transform_Voice = t_cache;
			}
			return _transform_Voice;}}
	#endregion

	#region 外部呼び出し
	//------------------------------------------------------
	// 外部からSEを呼び出す
	// id : enumから指定
	//------------------------------------------------------
	public static void RequestSE(int id,Action end = null){
		// Each static entry forwards to the singleton with isSpecial left false, so rows carrying
		// a sound group are dispatched as commands instead of being played.
		SoundMan.Ins._RequestSE (id, end);
	}
	public static void RequestSE(SoundDefine.SEList se){
		SoundMan.Ins._RequestSE ((int)se, null);
	}
	//------------------------------------------------------
	// 外部からBGMを呼び出す
	// id : enumから指定
	//------------------------------------------------------
	public static void RequestBGM(int id,Action end = null){
		SoundMan.Ins._RequestBGM (id, end);
	}
	public static void RequestStopBGM(){
		// Stops BGM by requesting row id 0, looked up like any other id; if no row has id 0,
		// nothing happens.
		SoundMan.Ins._RequestBGM (0, null);
	}
	public static void RequestBGM(SoundDefine.BGMList id,Action end = null){
		SoundMan.Ins._RequestBGM ((int)id, end);
	}
	//------------------------------------------------------
	// 外部からVoiceを呼び出す
	// id : enumから指定
	//------------------------------------------------------
	public static void RequestVoice(params string[] voicelist){
		// The names play in the given order, one after another.
		SoundMan.Ins._RequestVoice(null,voicelist);
	}
	public static void RequestVoice(Action end = null,params string[] voicelist){
		SoundMan.Ins._RequestVoice(end,voicelist);
	}
	public static void PlaySampleVoice(string voicename){
		SoundMan.Ins._PlaySampleVoice(voicename);
	}
	public static void StopSampleVoice(){
		SoundMan.Ins._StopSampleVoice();
	}
	public static void StopVoice(){
		SoundMan.Ins._StopVoice();
	}
	public static void ForceStopBGM(){
		SoundMan.Ins._ForceStopBGM();
	}
	//------------------------------------------------------
	// 外部から全てストップ
	//------------------------------------------------------
	public static void StopAll(){
		// Both enum values are cast to row ids and pass through the normal lookup, so what they
		// stop depends on those table rows; voices are stopped directly.
		RequestBGM(SoundDefine.BGMList.BGM_ALLSTOP);
		RequestSE(SoundDefine.SEList.SE_ALLSTOP);
		StopVoice();
	}
	public static void Resume(){
		SoundMan.Ins._Resume();
	}
	public static void Pause(){
		SoundMan.Ins._Pause();
	}
	#endregion

	#region システム
	//------------------------------------------------------
	// 初期化
	//------------------------------------------------------
	void Awake(){
		// The tables must load before StartPreload reads the SE list and before any request looks
		// up an id.
		SoundDefineData.excelLoad();
		BGMCommandData.excelLoad();
		SECommandData.excelLoad ();
		StartPreload ();
	}
	//------------------------------------------------------
	// 一部項目の初期化
	//------------------------------------------------------
	void Start(){
		// Options are read here rather than in Awake, so MainSystem's option data must be ready by
		// Start.
		VolNumBGM = MainSystem.Ins.Option.VolumeBGM;
		VolNumSE = MainSystem.Ins.Option.VolumeSE;
		VolNumVoice = MainSystem.Ins.Option.VolumeVoice;
		MuteBGM = MainSystem.Ins.Option.IsMuteBGM;
		MuteSE = MainSystem.Ins.Option.IsMuteSE;
		MuteVoice = MainSystem.Ins.Option.IsMuteVoice;
		// Volumes are applied first; the pools then get numbered names from the current list
		// count, such as BGMSource_00 to BGMSource_04.
		SetVolumes ();
		for (int i = 0; i < MaxBGM; i++) {
			CreateBGMController ();
		}
		for (int i = 0; i < MaxSE; i++) {
			CreateSEController ();
		}
		for (int i = 0; i < MaxVoice; i++) {
			CreateVoiceController ();
		}
	}

	private void _Pause(){
		if (_IsPaused) {
			return;
		}
		_IsPaused = true;
		// Only BGM-pool players typed SE and SE-pool players typed SE are paused here, together
		// with every voice player; players typed BGM keep running. _Resume applies the same
		// filters, so it resumes the same set.
		var bgms = BGMs.Where (bgm => bgm.SoundType == DefineType.SE);
		foreach (var bgm in bgms) {
			bgm.Pause ();
		}
		var se2 = SEs.Where (se => se.SoundType == DefineType.SE);
		foreach (var se3 in se2) {
			se3.Pause ();
		}
		foreach (var voice in Voices) {
			voice.Pause ();
		}
	}

	private void _Resume(){
		if (!_IsPaused) {
			return;
		}
		_IsPaused = false;
		var bgms = BGMs.Where (bgm => bgm.SoundType == DefineType.SE);
		foreach (var bgm in bgms) {
			bgm.Resume ();
		}
		var se2 = SEs.Where (se => se.SoundType == DefineType.SE);
		foreach (var se3 in se2) {
			se3.Resume ();
		}
		foreach (var voice in Voices) {
			voice.Resume ();
		}
	}
	//------------------------------------------------------
	// 更新
	//------------------------------------------------------
	void Update(){
		// Each frame refreshes the playing BGM names, trims surplus idle players, then applies any
		// option volume change.
		PlayingBGMsUpdate ();
		ControllerCollection();
		VolumeCheck ();
	}

	private void VolumeCheck(){
		// Compares all six cached mute flags and levels with the options and calls SetVolumes once
		// if any differ, so the mixer is written only when a change occurs.
		bool IsUpdate = false;
		// ミュートチェック
		if (MuteBGM != MainSystem.Ins.Option.IsMuteBGM) {
			IsUpdate = true;
			MuteBGM = MainSystem.Ins.Option.IsMuteBGM;
		}
		if (MuteSE != MainSystem.Ins.Option.IsMuteSE) {
			IsUpdate = true;
			MuteSE = MainSystem.Ins.Option.IsMuteSE;
		}
		if (MuteVoice != MainSystem.Ins.Option.IsMuteVoice) {
			IsUpdate = true;
			MuteVoice = MainSystem.Ins.Option.IsMuteVoice;
		}
		// 音量チェック
		if (VolNumBGM != MainSystem.Ins.Option.VolumeBGM) {
			IsUpdate = true;
			VolNumBGM = MainSystem.Ins.Option.VolumeBGM;
		}
		if (VolNumSE != MainSystem.Ins.Option.VolumeSE) {
			IsUpdate = true;
			VolNumSE = MainSystem.Ins.Option.VolumeSE;
		}
		if (VolNumVoice != MainSystem.Ins.Option.VolumeVoice) {
			IsUpdate = true;
			VolNumVoice = MainSystem.Ins.Option.VolumeVoice;
		}
		if (IsUpdate) {
			SetVolumes ();
		}
	}
	//------------------------------------------------------
	// 再生中のBGMリストを更新する
	//------------------------------------------------------
	private void PlayingBGMsUpdate(){
		// Idle players and players already in their end state are left out; AddUnique keeps one
		// entry per name even when two players run the same clip.
		PlayingBGMs.Clear ();
		foreach (BGMController controller in BGMs) {
			if (controller.IsIdle ()) {
				continue;
			}
			if (controller.IsEndState ()) {
				continue;
			}
			PlayingBGMs.AddUnique (controller.CurrentName);
		}
	}
	//------------------------------------------------------
	// 音駆動コントローラの整理
	// 声優ボイスのみ重複を許す
	//------------------------------------------------------
	private void ControllerCollection(){
		// SE
		if (SEs.Count > MaxSE) {
			// Walks from the back so that RemoveAt does not shift entries not yet visited,
			// destroying idle players until the count reaches the limit. Example: with MaxSE 10
			// and 13 players, up to three idle ones are removed. Busy players are never destroyed,
			// so the count can stay above the limit.
			for (int i = SEs.Count - 1; i >= 0; i--) {
				SEController cache = SEs [i];
				if (cache.IsIdle ()) {
					SEController destroy = SEs [i];
					SEs.RemoveAt (i);
					Destroy (destroy.gameObject);
					if (SEs.Count <= MaxSE) {
						break;
					}
				}
			}
		}
		// BGM
		if (BGMs.Count > MaxBGM) {
			// Same trimming for the BGM pool against MaxBGM.
			for (int i = BGMs.Count - 1; i >= 0; i--) {
				BGMController cache = BGMs [i];
				if (cache.IsIdle ()) {
					BGMController destroy = BGMs [i];
					BGMs.RemoveAt (i);
					Destroy (destroy.gameObject);
					if (BGMs.Count <= MaxBGM) {
						break;
					}
				}
			}
		}
	}
	#endregion

	#region SE関連
	//------------------------------------------------------
	// SEコントロール作成
	//------------------------------------------------------
	SEController CreateSEController(){
		// プレイヤーの生成
		Transform sourceObject = new GameObject ("SESource_" + SEs.Count.ToString ("00"), typeof (SEController)).GetComponent<Transform> ();
		// プレイヤーの初期化
		sourceObject.SetParent (transform_SE);
		// A new player starts on the SE group; SetSEMixer can reroute it on each Play request.
		SEController controller = sourceObject.GetComponent<SEController> ();
		controller.Source.outputAudioMixerGroup = amgSE;
		// デックに突っ込む
		SEs.push_back (controller);
		return controller;
	}
	//------------------------------------------------------
	// 外部からの再生リクエスト
	//------------------------------------------------------
	private void _RequestSE(int id,Action end,bool isSpecial = false){
		// An unknown id returns a default row whose id is -1, which ends the request at once and
		// fires the callback.
		SoundData_SE sedata = SECommandData.getCommand (id);
		if (sedata.id < 0) {
			if (end != null) {
				end ();
			}
			return;
		}
		_RequestSE (sedata, end, isSpecial);
	}
	//------------------------------------------------------
	// 内部参照用の再生リクエスト
	//------------------------------------------------------
	private void _RequestSE(SoundData_SE sedata,Action end,bool isSpecial = false){
		// 別経路処理
		if (!isSpecial && sedata.soundGroup.HasValue()) {
			if (end != null) {
				end ();
			}
			ExecCommand_SE (sedata);
			return;
		}

		SEController controller = null;
		// Play takes an idle player, creating one if none is free, and routes it by the define
		// table. Stop and Control act on the player already playing the same name; if none is
		// playing, the callback fires and nothing else happens.
		if (sedata.command == Command.Play) {
			controller = GetIdleSEController ();
			SetSEMixer (sedata, controller);
		} else {
			controller = GetPlayingSEController (sedata);
			if (controller == null) {
				if (end != null) {
					end ();
				}
				return;
			}
		}
		controller.SetData (sedata, end);
	}
	/// <summary>
	/// Returns the first player, in pool order, that is active, not ending and playing this name;
	/// when several play the same name, only that first one is affected.
	/// </summary>
	private SEController GetPlayingSEController(SoundData_SE sedata){
		foreach (var controller in SEs) {
			if (controller.IsIdle ()) {
				continue;
			}
			if (controller.IsEndState ()) {
				continue;
			}
			if (controller.CurrentName != sedata.name) {
				continue;
			}
			return controller;
		}
		return null;
	}
	private void SetSEMixer(SoundData_SE sedata,SEController seCtrl){
		// Looks the clip name up in the define table, and names that are not listed give _None and
		// play as SE. A BGM type sends this SE player to the BGM group, so its volume follows the
		// BGM setting. Any other type leaves the group and sound type as they were.
		SoundTypeDefine st = SoundDefineData.getDefine (sedata.name);
		switch (st.type) {
		case DefineType._None:
			seCtrl.Source.outputAudioMixerGroup = amgSE;
			seCtrl.SetSoundType (DefineType.SE);
			break;
		case DefineType.BGM:
			seCtrl.Source.outputAudioMixerGroup = amgBGM;
			seCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.SE:
			seCtrl.Source.outputAudioMixerGroup = amgSE;
			seCtrl.SetSoundType (DefineType.SE);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Returns the first idle player in pool order and grows the pool when all are busy;
	/// ControllerCollection removes the extra player once it is idle.
	/// </summary>
	private SEController GetIdleSEController(){
		// アイドル状態のコントローラを返す
		foreach (var controller in SEs) {
			if (!controller.IsIdle ()) {
				continue;
			}
			return controller;
		}
		// 上記で見つからなかった場合は生成する
		return CreateSEController();
	}
	#endregion

	#region BGM関連
	//------------------------------------------------------
	// BGMコントロール作成
	//------------------------------------------------------
	BGMController CreateBGMController(){
		// プレイヤーの生成
		Transform sourceObject = new GameObject ("BGMSource_" + BGMs.Count.ToString ("00"), typeof (BGMController)).GetComponent<Transform> ();
		// プレイヤーの初期化
		sourceObject.SetParent (transform_BGM);
		BGMController controller = sourceObject.GetComponent<BGMController> ();
		// MixerGroupにBGMを設定
		controller.Source.outputAudioMixerGroup = amgBGM;
		// デックに突っ込む
		BGMs.push_back (controller);
		return controller;
	}
	//------------------------------------------------------
	// 外部からの再生リクエスト
	//------------------------------------------------------
	private void _RequestBGM(int id,Action end,bool isSpecial = false){
		// As with SE, a missing id yields id -1, fires the callback and returns.
		SoundData_BGM bgmData = BGMCommandData.getCommand (id);
		if (bgmData.id < 0) {
			if (end != null) {
				end ();
			}
			return;
		}
	
		_RequestBGM (bgmData, end, isSpecial);
	}
	//------------------------------------------------------
	// 内部参照用の再生リクエスト
	//------------------------------------------------------
	private void _RequestBGM(SoundData_BGM bgmData,Action end,bool isSpecial = false){
		// Grouped rows go to ExecCommand_BGM after the callback fires, unless the request comes
		// from a controller with isSpecial set.
		if (!isSpecial && bgmData.soundGroup.HasValue()) {
			if (end != null) {
				end ();
			}
			ExecCommand_BGM (bgmData);
			return;
		}

		BGMController controller = null;
		if (bgmData.command == Command.Play) {
			// SpecialCall以外の重複チェック
			if (!isSpecial && !bgmData.soundGroup.HasValue()) {
				if (PlayingBGMs.Contains (bgmData.name)) {
					if (end != null) {
						end ();
					}
					return;
				}
			}
			controller = GetIdleBGMController ();
			SetBGMMixer (bgmData, controller);
		} else {
			controller = GetPlayingBGMController (bgmData);
			if (controller == null) {
				if (end != null) {
					end ();
				}
				return;
			}
		}
		controller.SetData (bgmData, end);
		// 先にプレイリストを更新して重複処理を止める
		PlayingBGMsUpdate ();
	}
	private BGMController GetPlayingBGMController(SoundData_BGM bgmData){
		foreach (var controller in BGMs) {
			if (controller.IsIdle ()) {
				continue;
			}
			if (controller.IsEndState ()) {
				continue;
			}
			if (controller.CurrentName != bgmData.name) {
				continue;
			}
			return controller;
		}
		return null;
	}
	/// <summary>
	/// Mirror of SetSEMixer for BGM players: unlisted names play as BGM, and SE-typed names are
	/// routed to the SE group and its volume.
	/// </summary>
	private void SetBGMMixer(SoundData_BGM bgmData,BGMController bgmCtrl){
		SoundTypeDefine st = SoundDefineData.getDefine (bgmData.name);
		switch (st.type) {
		case DefineType._None:
			bgmCtrl.Source.outputAudioMixerGroup = amgBGM;
			bgmCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.BGM:
			bgmCtrl.Source.outputAudioMixerGroup = amgBGM;
			bgmCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.SE:
			bgmCtrl.Source.outputAudioMixerGroup = amgSE;
			bgmCtrl.SetSoundType (DefineType.SE);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Returns the first idle BGM player, or creates one when all are busy.
	/// </summary>
	private BGMController GetIdleBGMController(){
		// アイドル状態のコントローラを返す
		foreach (var controller in BGMs) {
			if (!controller.IsIdle ()) {
				continue;
			}
			return controller;
		}
		// 上記で見つからなかった場合は生成する
		return CreateBGMController();
	}
	#endregion

	#region Voice関連
	//------------------------------------------------------
	// Voiceコントロール作成
	//------------------------------------------------------
	VoiceController CreateVoiceController(){
		// プレイヤーの生成
		Transform sourceObject = new GameObject ("VoiceSource_" + Voices.Count.ToString ("00"), typeof (VoiceController)).GetComponent<Transform> ();
		// プレイヤーの初期化
		sourceObject.SetParent (transform_Voice);
		VoiceController controller = sourceObject.GetComponent<VoiceController> ();
		// MixerGroupにVoiceを設定
		controller.Source.outputAudioMixerGroup = amgVoice;
		// デックに突っ込む
		Voices.push_back (controller);
		return controller;
	}
	private void _RequestVoice(Action end, params string[] voicelist){
		// Any running voice request is stopped first, which fires the previous request's callback
		// before the new one is stored.
		_StopVoice ();
		IsPlayVoice = true;
		_VoiceEndCallBack = end;
		// voiceList
		voiceTask = new List<string>();
		foreach (var voice in voicelist) {
			voiceTask.Add (voice);
		}
		PlayVoice (voiceTask.pop_front());
	}
	private void _StopVoice(){
		if (!IsPlayVoice) {
			return;
		}
		// Stops every active voice player, including a sample voice if one is playing, because
		// sample players are created into the same pool.
		foreach (var controller in Voices) {
			// アイドル状態はスキップ
			if (controller.IsIdle ()) {
				continue;
			}
			controller.StopVoice ();
		}
		// 中断したタスクをクリア
		voiceTask.Clear();
		// コールバックを実行
		if (_VoiceEndCallBack != null) {
			// The callback runs even when the voice was cut off, so the caller cannot tell a stop
			// apart from a normal finish.
			_VoiceEndCallBack ();
		}
		IsPlayVoice = false;
		// VoiceSync is told to clear only when an instance exists.
		if (VoiceSync.Ins != null) {
			VoiceSync.Ins.VoiceClear ();
		}
	}
	/// <summary>
	/// Picks the first player whose state is exactly Idle, creating one otherwise, then plays the
	/// name as a regular voice (second argument false) and tells VoiceSync which line is playing.
	/// </summary>
	private void PlayVoice(string voicename){
		VoiceController controller = null;
		foreach (var con in Voices) {
			if (con.CurrentState == VoiceController.State.Idle) {
				controller = con;
				break;
			}
		}
		// もし完全なアイドル状態が存在しなかった場合は新規で作る
		if (controller == null) {
			controller = CreateVoiceController ();
		}
		controller.SetSoundType (DefineType.Voice);
		controller.PlayVoice (voicename,false);
		// voicesyncに設定
		if (VoiceSync.Ins != null) {
			VoiceSync.Ins.VoiceSet (voicename);
		}
	}

	/*
	 * サンプルボイス 
	 */
	private void _PlaySampleVoice(string voicename){
		// Only one sample voice plays at a time; further calls are ignored until it stops or the
		// end callback clears the flag.
		if (_IsPlaySampleVoice) {
			return;
		}
		_IsPlaySampleVoice = true;
		VoiceController controller = null;
		// もし完全なアイドル状態が存在しなかった場合は新規で作る
		if (controller == null) {
			// A new player is created for each sample request, and its reference is kept so
			// _StopSampleVoice can stop that exact player.
			controller = CreateVoiceController ();
		}
		controller.SetSoundType (DefineType.Voice);
		controller.PlayVoice (voicename,true);
		_SampleVoiceController = controller;
	}
	private void _StopSampleVoice(){
		// Needs both a stored player and the flag set; once CallBack_VoiceEndSample has cleared
		// the flag, this call does nothing and the stored reference stays.
		if (_SampleVoiceController == null || !_IsPlaySampleVoice) {
			return;
		}
		_SampleVoiceController.StopVoice ();
		_SampleVoiceController = null;
		_IsPlaySampleVoice = false;
	}
	#endregion

	#region MISC
	/// <summary>
	/// Called when a voice line ends. An empty queue, or a next entry with no value, finishes the
	/// request: the callback fires once and is then cleared. Otherwise the next name plays.
	/// Example: a request for three names plays the second and third from the first two calls here,
	/// and the third call ends the request.
	/// </summary>
	public void CallBack_VoiceEnd(){
		if(voiceTask.isEmpty()){
			IsPlayVoice = false;
			if (_VoiceEndCallBack != null) {
				_VoiceEndCallBack ();
			}
			_VoiceEndCallBack = null;
			return;
		}
		string voicename = voiceTask.pop_front ();
		if(!voicename.HasValue()){
			IsPlayVoice = false;
			if (_VoiceEndCallBack != null) {
				_VoiceEndCallBack ();
			}
			_VoiceEndCallBack = null;
			return;
		}

		PlayVoice (voicename);
	}

	/// <summary>
	/// Only clears the flag; the stored sample player reference is left in place.
	/// </summary>
	public void CallBack_VoiceEndSample(){
		_IsPlaySampleVoice = false;
	}

	// コントローラからの再生リクエスト
	public void RequestSEfromController(int id,Action end){
		// Controller-side requests pass isSpecial true, so grouped rows play as sounds instead of
		// being dispatched as commands, and BGM duplicates are not filtered.
		_RequestSE (id, end, true);
	}
	public void RequestSEfromController(SoundData_SE data, Action end){
		_RequestSE (data, end, true);
	}
	public void RequestBGMfromController(int id,Action end){
		_RequestBGM (id, end, true);
	}
	public void RequestBGMfromController(SoundData_BGM data, Action end){
		_RequestBGM (data, end, true);
	}
	// コントローラからコマンド取得要求
	public SoundData_SE GetSECommand(int id){
		// Lookup helper for controllers; a missing id returns a default row with id -1.
		return SECommandData.getCommand (id);
	}
	public SoundData_BGM GetBGMCommand(int id){
		return BGMCommandData.getCommand (id);
	}
	#endregion

	#region ミキサー
	/// <summary>
	/// Muting writes index 0 of the table (-80 dB); otherwise the level picks the entry. Example:
	/// VolNumSE 2 writes -12 dB to "SEVolume". BGM and SE share one table, and Voice uses its own.
	/// </summary>
	private void SetVolumes(){
		// BGM
		if (MuteBGM) {
			mixer.SetFloat ("BGMVolume", VolDBDefine [0]);
		} else {
			mixer.SetFloat ("BGMVolume", VolDBDefine [VolNumBGM]);
		}
		// SE
		if (MuteSE) {
			mixer.SetFloat ("SEVolume", VolDBDefine [0]);
		} else {
			mixer.SetFloat ("SEVolume", VolDBDefine [VolNumSE]);
		}
		// Voice
		if (MuteVoice) {
			mixer.SetFloat ("VoiceVolume", VolDBDefineVoice [0]);
		} else {
			mixer.SetFloat ("VoiceVolume", VolDBDefineVoice [VolNumVoice]);
		}
	}
	#endregion

	#region プリロード
	void StartPreload(){
		// プリロード対象SE
		var query = SECommandData.dataList.Where (se => se.IsPreLoad);
		var preloadSE = query.Select (se => se.name).ToArray();
		AudioClipPool.Ins.LoadClipSE(preloadSE);
	}
	#endregion

	#region 命令駆動
	#region BGM
	// BGMComtroller内で実行するコマンドの種類
	/*
	 * 
	 * BGMリストに書く時は大文字でかけ
	 * 
	 */
	public void ExecCommand_BGM(SoundData_BGM source){
		// ALLSTOP must match the group text exactly, while the loop commands match by prefix so
		// the rest of the text can name the loop; any other group only logs a message.
		if (source.soundGroup == "ALLSTOP") {
			allStopBGM (source);
		}
		else if(source.soundGroup.StartsWith("PLAY_BGMLOOP")){
			RequestSplit (source);
		}
		else if(source.soundGroup.StartsWith("STOP_BGMLOOP")){
			StopSplitBGM ();
		}
		else{
			string mess = string.Format ("そのコマンドは未対応もしくは直接指定できないコマンドです => {0}", source.soundGroup);
			Debug.Log (mess.Red ());
		}
	}
	// 全てのBGMコマンドをストップする
	private void allStopBGM(SoundData_BGM source){
		// For each active BGM player except the one running the split loop, the player's own
		// StopID row is applied when that row exists with an id above 0; otherwise the ALLSTOP row
		// itself is applied. The split loop is then stopped separately.
		foreach (var control in BGMs) {
			if (control.IsIdle ()) {
				continue;
			}
			// 分割曲中
			if (SplitBGMCommandData != null&&control.CurrentName == SplitBGMCommandData.name) {
				continue;
			}
			var id = control.StopID;
			if (id >= 0) {
				var data = BGMCommandData.getCommand (id);
				if (data.id > 0) {
					control.SetData (data);
					continue;
				}
			}
			control.SetData (source);
		}
		StopSplitBGM ();
	}
	private void _ForceStopBGM(){
		// Sends a default row (id -1, command Stop) to every active player and cancels any
		// split-loop build; SplitBGMCommandData is cleared without using its StopID.
		var source = new SoundData_BGM ();
		foreach (var control in BGMs) {
			if (control.IsIdle ()) {
				continue;
			}
			control.SetData (source);
		}
		if (CreateWaveCoroutine != null) {
			StopCoroutine (CreateWaveCoroutine);
			CreateWaveCoroutine = null;
		}
		SplitBGMCommandData = null;
	}
	#endregion

	#region SE
	// SEComtroller内で実行するコマンドの種類
	public void ExecCommand_SE(SoundData_SE source){
		// ALLSTOP
		switch (source.soundGroup) {
		// Grouped SE rows choose a command by exact group text; unknown groups only log.
		case "ALLSTOP":
			allStopSE (source);
			break;
		case "PLAY_ROOMBGM":
			playRoomBGM ();
			break;
		case "STOP_ROOMBGM":
			stopRoomBGM ();
			break;
		default:
			string mess = string.Format ("そのコマンドは未実装です => {0}", source.soundGroup);
			Debug.Log (mess.Red ());
			break;
		}
	}
	private void stopRoomBGM(){
		// Players tagged ROOMBGM are stopped by requesting their own StopID row as a special call,
		// so that row plays even if it carries a group.
		var query = SEs.Where (c => c.soundGroupTag == "ROOMBGM");
		foreach (var con in query) {
			if (con.StopID >= 0) {
				_RequestSE (con.StopID, null, true);
			}
		}
	}
	private void playRoomBGM(){
		string findtag = string.Empty;
		// Morning and Afternoon share the daytime tag and Night has its own; any other time zone
		// leaves the tag empty, so nothing is requested.
		switch (MainSystem.Ins.TimeZoneNow) {
		case MainSystem.TimeZone.Morning:
			findtag = "PLAY_ROOMBGM_DAYTIME";
			break;
		case MainSystem.TimeZone.Afternoon:
			findtag = "PLAY_ROOMBGM_DAYTIME";
			break;
		case MainSystem.TimeZone.Night:
			findtag = "PLAY_ROOMBGM_NIGHT";
			break;
		default:
			break;
		}
		if (findtag.HasValue()) {
			// Takes the id of the first SE row, in table order, whose group equals the tag, and
			// requests it as a special call so the row plays instead of re-entering the
			// dispatcher.
			var command = SECommandData.dataList.Where (c => c.soundGroup == findtag).Select (c => c.id).FirstOrDefault (n => {
				return true;
			});
			if (command >= 0) {
				Debug.Log ("Play " + command);
				_RequestSE (command, null, true);
			}
		}
	}
	// 全てのSEコマンドをストップする
	private void allStopSE(SoundData_SE source){
		// Same rule as allStopBGM, applied to the SE pool: a player's StopID row is applied if it
		// exists with an id above 0, otherwise the ALLSTOP row is applied.
		foreach (var control in SEs) {
			if (control.IsIdle ()) {
				continue;
			}
			var id = control.StopID;
			if (id >= 0) {
				var data = SECommandData.getCommand (id);
				if (data.id > 0) {
					control.SetData (data);
					continue;
				}
			}
			control.SetData (source);
		}
	}
	#endregion

	#region 特殊処理：ループ分割再生
	//-----------------------------------------------
	//	分割波形で再生
	//-----------------------------------------------
	private BGMController CreateSplitBGMController(){
		return CreateBGMController();
	}
	private void RequestSplit(SoundData_BGM data){
		// A split loop that is still set is stopped before a new one starts; the coroutine is kept
		// so StopSplitBGM and _ForceStopBGM can cancel it.
		if (SplitBGMCommandData != null && !SplitBGMCommandData.IsInvalidData()) {
			StopSplitBGM ();
		}
		CreateWaveCoroutine = CreateAndPlaySplitWave (data);
		StartCoroutine (CreateWaveCoroutine);
	}
	IEnumerator CreateAndPlaySplitWave(SoundData_BGM data){
		// 時間計測開始
		var timestart = Time.realtimeSinceStartup;
		// Works on a copy with loop forced on and a name taken from the group text, so the table
		// row stays untouched and the player can later be found by that name.
		SplitBGMCommandData = new SoundData_BGM (data);
		SplitBGMCommandData.loop = true;
		SplitBGMCommandData.name = GetSplitClipName ();
		List<KeyValuePair<AudioClip,int>> playlist = new List<KeyValuePair<AudioClip, int>> ();
		GetPlaylist (ref playlist);
		// Waits one frame at a time until every clip in the playlist reports Loaded; there is no
		// timeout.
		while(true){
			if (IsLoadedAllAudioClip (playlist)) {
				break;
			}
			yield return null;
		}
		// 全ての波形が読み込まれた
		AudioClip SplitClip = CreateBGMResource(playlist);
		// The joined clip goes to an idle BGM player on the BGM group, bypassing the duplicate
		// check, and the elapsed real time is then logged.
		BGMController controller = GetIdleBGMController ();
		controller.Source.outputAudioMixerGroup = amgBGM;
		controller.SetSoundType (DefineType.BGM);
		controller.SetData (SplitBGMCommandData,null,SplitClip);

		CreateWaveCoroutine = null;
		Debug.Log ("分割曲ロード 所要時間：{0}s".Formats(Time.realtimeSinceStartup-timestart));
	}
	// ロードが完了しているかどうかチェックする
	private bool IsLoadedAllAudioClip(List<KeyValuePair<AudioClip, int>> playlist){
		foreach (var c in playlist) {
			if (c.Key.loadState != AudioDataLoadState.Loaded) {
				return false;
			}
		}
		return true;
	}

	// プレイリストを作成
	private void GetPlaylist(ref List<KeyValuePair<AudioClip, int>> playlist){
		// Follows LinkedID links starting from the split row's LinkedID, adding each row's clip
		// from the Sound/BGM asset path with its TriggerSamples, until the chain returns to the
		// first id. The chain must close into a loop. Example: a split row linking to 10, where
		// row 10 links to 11 and row 11 links to 10, gives two entries.
		playlist.Clear ();
		int id = SplitBGMCommandData.LinkedID;
		int start = id;
		bool isInit = true;
		while (isInit || id != start) {
			isInit = false;
			var data = BGMCommandData.getCommand (id);
			var clip = AssetBundleManager.LoadAsset<AudioClip> ("Sound/BGM/" + data.name);
			playlist.push_back (new KeyValuePair<AudioClip,int> (clip,data.TriggerSamples));
			id = data.LinkedID;
		}
	}
	// 各AudioClipを組み合わせる
	private AudioClip CreateBGMResource(List<KeyValuePair<AudioClip, int>> playlist){
		// Channels and frequency come from the first clip and apply to the whole result, so all
		// clips must match. The length is the sum of TriggerSamples, not of the full clip lengths.
		// Example: two stereo clips with triggers 44100 and 88200 give 132300 frames in a buffer
		// of 264600 floats.
		int channels = playlist.front().Key.channels;
		int frequency = playlist.front ().Key.frequency;
		int totalsamples = GetTotalSamples (playlist);
		float[] samples = new float[ totalsamples * channels];
		// samplesにclipを格納していく
		int setindex = 0;
		foreach (var c in playlist) {
			Combine (c, ref samples, ref setindex);
		}
		// Builds a non-streamed clip named from the group text and fills it from offset 0.
		AudioClip clip = AudioClip.Create (GetSplitClipName (), totalsamples, channels, frequency, false, false);
		clip.SetData (samples, 0);
		return clip;
	}
	private int GetTotalSamples(List<KeyValuePair<AudioClip,int>> playlist){
		// TriggerSamples counts frames per channel; the caller multiplies by the channel count to
		// size the buffer.
		int total = 0;
		foreach (var c in playlist) {
			total += c.Value;
		}
		return total;
	}
	private void Combine(KeyValuePair<AudioClip,int> data,ref float[] samples,ref int currentSetIndex){
		// Reads the whole clip, copies only its first TriggerSamples frames (interleaved, times
		// channels) into the buffer at the running offset, then advances the offset. Continuing
		// the example, the first clip fills floats 0 to 88199 and the second starts at 88200.
		// TriggerSamples must not exceed the clip's own length.
		float[] setsampledata = new float[data.Key.samples * data.Key.channels];
		data.Key.GetData (setsampledata, 0);
		// 不要なサンプルを捨ててセットしていく
		for (int i = 0; i < data.Value*data.Key.channels; i++) {
			samples [currentSetIndex+i] = setsampledata [i];
		}
		currentSetIndex += data.Value * data.Key.channels;
	}
	private string GetSplitClipName(){
		// Second underscore-separated part of the group text. Example: "PLAY_BGMLOOP1" gives
		// "BGMLOOP1".
		return SplitBGMCommandData.soundGroup.Split ('_') [1];
	}
	private void StopSplitBGM(){
		// Returns when no loop is set or the set row has id -1.
		if (SplitBGMCommandData == null || SplitBGMCommandData.IsInvalidData ()) {
			return;
		}
		// 準備中にストップされた場合処理を終わらせる
		if (CreateWaveCoroutine != null) {
			StopCoroutine (CreateWaveCoroutine);
		}
		// 分割曲を停止
		var con = BGMs.Find (c => c.CurrentName == SplitBGMCommandData.name);
		if (con != null) {
			var data = BGMCommandData.getCommand (con.StopID);
			con.SetData (data);
		}
		SplitBGMCommandData = null;
	}
	#endregion
	#endregion

	#region サウンドリストのデータ格納先
	/// <summary>
	/// Filled in Awake by each table's excelLoad; lookups before that return default rows.
	/// </summary>
	public BGMCommandList BGMCommandData;
	public SECommandList SECommandData;
	public SoundDefineList SoundDefineData;
	#endregion

	#region 特殊処理
	/// <summary>
	/// Copy of the row for the current split loop, or null when none is set; allStopBGM uses its
	/// name to spare that player.
	/// </summary>
	private SoundData_BGM SplitBGMCommandData = null;
	/// <summary>
	/// The running build coroutine; it is set to null when the build finishes or is force-stopped.
	/// </summary>
	private IEnumerator CreateWaveCoroutine = null;
	#endregion

	#region Voice
	/// <summary>
	/// Names still waiting to play for the current voice request, taken from the front.
	/// </summary>
	private List<string> voiceTask = new List<string>();
	#endregion

	#region サウンドリストのデータ
	//-------------------------------------------
	// サウンドの各定義
	//-------------------------------------------
	#region Defineデータ
	[Serializable]
	public class SoundDefineList{
		public List<SoundTypeDefine> dataList;
		private Dictionary<string,int> dataIndex;
		public SoundDefineList(){
		}
		/// <summary>
		/// Splits each line on commas: column 0 is the clip name and column 2 the type text ("SE"
		/// or "BGM", with anything else giving _None). Lines with an empty name are skipped. Names
		/// are then mapped to list positions, and a repeated name makes Dictionary.Add throw.
		/// </summary>
		public void excelLoad(){
			using (var sr = new StreamReader (TextAssetUtility.OpenStream ("Data/20Sound/SoundList_Setting"))) {
				dataList = new List<SoundTypeDefine> ();
				dataIndex = new Dictionary<string, int> ();
				while (!sr.EndOfStream) {
					var line = sr.ReadLine ();
					var value = line.Split (',');
					var define = new SoundTypeDefine ();
					if(!value[0].HasValue()){
						continue;
					}
					define.name = value [0];
					DefineType type = DefineType._None;
					switch (value [2]) {
					case "SE":
						type = DefineType.SE;
						break;
					case "BGM":
						type = DefineType.BGM;
						break;
					default:
						break;
					}
					define.type = type;
					dataList.Add (define);
				}
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList[i].name, i);
				}
			}
		}
		/// <summary>
		/// Returns the row for a name, or a fresh _None define when the table is not loaded or the
		/// name is absent, so callers never receive null.
		/// </summary>
		public SoundTypeDefine getDefine(string name){
			if (dataList == null || dataIndex == null) {
				return new SoundTypeDefine ();
			}
			if (dataIndex.ContainsKey (name)) {
				return dataList [dataIndex [name]];
			} else {
				return new SoundTypeDefine ();
			}
		}
	}
	[Serializable]
	public class SoundTypeDefine{
		public string name;
		public DefineType type;
		public SoundTypeDefine(){
			name = string.Empty;
			type = DefineType._None;
		}
	}
	public enum DefineType{
		_None,
		BGM,
		SE,
		Voice
	}
	#endregion

	#region サウンドデータ格納
	[Serializable]
	public class BGMCommandList{
		public List<SoundData_BGM> dataList;
		private Dictionary<int,int> dataIndex;
		public BGMCommandList(){
		}
		/// <summary>
		/// Column layout: 0 id, 1 name, 2 skipped, 3 command, 4 end condition, 5 loop when "○", 6
		/// volume type, 7 volume value, 8 volume time, 9 TriggerSamples, 10 LinkedID, 11 sound
		/// group, 12 StopID. Every line needs at least 13 columns, and a repeated id makes the
		/// index build throw.
		/// </summary>
		public void excelLoad(){
			using (var sr = new StreamReader (TextAssetUtility.OpenStream ("Data/20Sound/SoundList_BGM"))) {
				dataList = new List<SoundData_BGM> ();
				dataIndex = new Dictionary<int, int> ();
				while (!sr.EndOfStream) {
					var line = sr.ReadLine ();
					var value = line.Split (',');
					var data = new SoundData_BGM ();
					var index = 0;
					data.id = Utility.ParseInt (value [index]);
					index++;	// 1
					data.name = value [index];
					index += 2;	// 1 + 数値1 = 3
					Utility.EnumTryParse (value [index], out data.command);
					index++;	// 1 + 数値1 + 空白1 = 4
					Utility.EnumTryParse (value [index], out data.end);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 = 5
					if (value [index] == "○") {
						data.loop = true;
					}
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 = 6
					Utility.EnumTryParse (value [index], out data.volType);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 = 7
					data.volValue = Utility.ParseFloat (value [index]);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 + 数値1 = 8
					data.volTime = Utility.ParseFloat (value [index]);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 + 数値2 = 9
					data.TriggerSamples = Utility.ParseInt (value [index]);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 + 数値2 + 数値1 = 10
					data.LinkedID = Utility.ParseInt(value[index]);
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 + 数値2 + 数値2 = 11
					data.soundGroup = value [index];
					index++;	// 1 + 数値1 + 空白1 + 列挙1 + ○1 + 列挙1 + 数値2 + 数値2 + 文字1 = 12
					data.StopID = Utility.ParseInt (value [index]);
					dataList.Add (data);
				}
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList[i].id, i);
				}
			}
		}
		/// <summary>
		/// An unknown id, or an unloaded table, gives a new row with id -1 and command Stop, which
		/// callers treat as not found.
		/// </summary>
		public SoundData_BGM getCommand(int value){
			if (dataList == null || dataIndex == null) {
				return new SoundData_BGM ();
			}
			if (dataIndex.ContainsKey (value)) {
				return dataList [dataIndex [value]];
			} else {
				return new SoundData_BGM ();
			}
		}
	}
	[Serializable]
	public class SECommandList{
		public List<SoundData_SE> dataList;
		private Dictionary<int,int> dataIndex;
		public SECommandList(){
		}
		public void excelLoad(){
			// SE column layout: 0 id, 1 name, 2 skipped, 3 command, 4 end condition, 5 loop when
			// "○", 6 volume type, 7 volume value, 8 volume time, 9 sound group, 10 StopID, 11
			// preload flag. There are no trigger or link columns, so each line needs at least 12
			// columns.
			using (var sr = new StreamReader (TextAssetUtility.OpenStream ("Data/20Sound/SoundList_SE"))) {
				dataList = new List<SoundData_SE> ();
				dataIndex = new Dictionary<int,int> ();
				while (!sr.EndOfStream) {
					var line = sr.ReadLine ();
					var value = line.Split (',');
					var data = new SoundData_SE ();
					var index = 0;
					data.id = Utility.ParseInt (value [index]);
					index++;	// 1
					data.name = value [index];
					index += 2;	// 1 + "数値" + 空白1 = 3
					Utility.EnumTryParse (value [index], out data.command);
					index++;	// 1 + "数値" + 空白1 + 列挙1 = 4
					Utility.EnumTryParse (value [index], out data.end);
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 = 5
					if (value [index] == "○") {
						data.loop = true;
					}
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" = 6
					Utility.EnumTryParse (value [index], out data.volType);
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" + 列挙1 = 7
					data.volValue = Utility.ParseFloat (value [index]);
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" + 列挙1 + "数値" = 8
					data.volTime = Utility.ParseFloat (value [index]);
					// 9 = 特殊コマンド
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" + 列挙1 + "数値" + "数値" = 9
					data.soundGroup = value[index];
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" + 列挙1 + "数値" + "数値" + "文字" = 10
					data.StopID = Utility.ParseInt (value[index]);
					index++;	// 1 + "数値" + 空白1 + 列挙1 + 列挙1 + "○" + 列挙1 + "数値" + "数値" + "文字" + "数値" = 11
					data.IsPreLoad = PersePreload(value[index]);
					dataList.Add (data);
				}
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList[i].id, i);
				}
			}
		}
		/// <summary>
		/// Only the exact text "1" enables preload; empty text or any other value gives false.
		/// </summary>
		private bool PersePreload(string p){
			if (!p.HasValue ()) {
				return false;
			}
			if (p != "1") {
				return false;
			}
			return true;
		}
		public SoundData_SE getCommand(int value){
			if (dataList == null || dataIndex == null) {
				return new SoundData_SE ();
			}
			if (dataIndex.ContainsKey (value)) {
				return dataList [dataIndex [value]];
			} else {
				return new SoundData_SE ();
			}
		}
	}
	#endregion

	#region 登録命令
	// 命令駆動コントローラー
	public enum Command{
		/// <summary>
		/// Play picks a free player; the other commands act on the player already playing the same
		/// name.
		/// </summary>
		Play,
		Stop,
		Control
	}
	#endregion

	#region サウンドコマンドDefine
	// サウンドコマンド
	[Serializable]
	public class SoundData_BaseClass{
		public int id;
		public string name;
		public Command command;
		public EndCondition end;
		public VolumeControlType volType;
		public float volValue;
		public float volTime;
		public string soundGroup;
		public int StopID;
		public bool loop;
		public bool IsPreLoad;			// プリロードするかどうか
		/// <summary>
		/// Defaults mark a row invalid (id -1) with command Stop, so a missing row sent to a player
		/// acts as a stop; soundGroup is left null here.
		/// </summary>
		public SoundData_BaseClass(){
			id = -1;
			name = string.Empty;
			command = Command.Stop;
			end = EndCondition.None;
			volType = VolumeControlType.None;
			volValue = 0f;
			volTime = 0f;
			StopID = -1;
			loop = false;
			// SE専用
			IsPreLoad = false;
		}
		/// <summary>
		/// Copies every field except IsPreLoad, so the copy keeps its default of false.
		/// </summary>
		public SoundData_BaseClass(SoundData_BaseClass other){
			id = other.id;
			name = other.name;
			command = other.command;
			end = other.end;
			volType = other.volType;
			volValue = other.volValue;
			volTime = other.volTime;
			StopID = other.StopID;
			soundGroup = other.soundGroup;
			loop = other.loop;
		}
		/// <summary>
		/// id -1 is the not-found marker that the table lookups return.
		/// </summary>
		public bool IsInvalidData(){
			return id == -1;
		}
	}
	// 終了条件
	public enum EndCondition{
		None,					// 条件なし(終了してもすぐ再生はされない)
		PlayEnd,				// 丸ごと再生が終わった時点で終了
		VolEnd					// PlayEndにプラスしてボリューム0になった時点で終了
	}
	// ボリューム制御方法
	public enum VolumeControlType{
		None,
		Fade
	}
	#endregion
	/*
	 * BGM専用のサウンドコマンド
	 */
	[Serializable]
	public class SoundData_BGM : SoundData_BaseClass{
		/// <summary>
		/// Number of frames this clip contributes to the joined split loop, read by GetTotalSamples
		/// and Combine.
		/// </summary>
		public int TriggerSamples;		// LinkedIDに指定したBGMを再生するタイミング X[サンプル]後 で指定
		/// <summary>
		/// Next row in the split-loop chain followed by GetPlaylist.
		/// </summary>
		public int LinkedID;				// 指定したID=曲名を途切れなく再生する
		public int RequestSampleDelay;
		public SoundData_BGM(){
			TriggerSamples = -1;
			LinkedID = -1;
			RequestSampleDelay = 0;
		}
		public SoundData_BGM(SoundData_BGM other) : base (other){
			TriggerSamples = other.TriggerSamples;
			LinkedID = other.LinkedID;
			RequestSampleDelay = other.RequestSampleDelay;
		}
	}
	/*
	 * SE専用のサウンドコマンド
	 */
	[Serializable]
	public class SoundData_SE : SoundData_BaseClass{
	}
	#endregion
}
