/*
 * Drives the sleeping character in the dream mode. It spawns the body and face models and runs a
 * small state machine ticked from Update. It plays Animator states whose names are built from the
 * current sleeping posture, the motion phase and the character number. A posture change runs in
 * three phases, polled each frame in the Change state: leave the current posture to a reference
 * pose, enter the next posture from it, then loop a keep motion. Reactions, result poses, face
 * motions, lip sync and face texture blending are requested through the public methods. Awake must
 * load the animators before Start builds the state machine, because entering Init already plays
 * motions.
 */
using UnityEngine;

public class DreamPLCtrl : MonoBehaviour {

	//=====================================================================
	// 状態遷移
	//=====================================================================
	enum State {
		Init,
		Wait,
		Normal,
		Reaction,
		Change,
		Result,
	};
	[System.Serializable]
	class StateMachine : global::StateMachine<State> {}

	/// <summary>
	/// The integer value of each posture is written into motion names, and Personal is further
	/// offset by the current character number before use.
	/// </summary>
	public enum SleepingPosture {
		Upward,             //上向き
		Rightward,          //右向き
		Leftward,           //左向き
		Downward,           //下向き
		Personal,           //主ちゃん用
		/// <summary>
		/// Count of choosable postures and the upper bound for the random pick; Init also stores it
		/// as the current posture so that the first pick may be any posture.
		/// </summary>
		Num
	};
	/// <summary>
	/// Phase of a posture motion; SetBasicMotion maps FromReference, Keep and ToReference to the
	/// name suffixes 01, 02_s and 03.
	/// </summary>
	public enum BasicMotionType {
		ToReference,        //基準姿勢へ
		Keep,               //保持
		FromReference,      //基準姿勢から
		Num
	};
	public enum MotionType {
		ResultKeep,     	// 通常体勢
		ResultBossMove,     // ボス体勢へ変化
		ResultBossKeep,     // ボス体勢
	};

	//=====================================================================
	// メンバ変数
	//=====================================================================
	DreamColliderCtrl ColliderCtrl = null;
	LipController LipCtrl = null;
	StateMachine StateCtrl = null;
	/// <summary>
	/// Posture whose motions are playing; during a change it stays the old posture until the
	/// FromReference motion of NextSleepingPosture ends.
	/// </summary>
	SleepingPosture NowSleepingPosture;
	SleepingPosture NextSleepingPosture;
	/// <summary>
	/// Set by ChangeStateReaction and cleared when leaving Reaction; they decide what happens once
	/// the reaction motion ends.
	/// </summary>
	bool IsChangeAfterReact;
	bool IsResetLoopAction;
	/// <summary>
	/// Phase last passed to SetBasicMotion; UpdateStateChange reads it to know which half of a
	/// change is running.
	/// </summary>
	BasicMotionType NowBasicMotionType;
	bool IsResultFailure;

	Animator BodyAnimator;
	Animator HeadAnimator;
	/// <summary>
	/// The last body motion name is used by IsEndReactionMotion and handed to the texture blender;
	/// the last face motion name is reused by the FaceType overload of StartFaceTexBlend.
	/// </summary>
	string NowBodyMotionName;
	string NowFaceMotionName;
		
    public DreamCameraCtrl CameraCtrl { get; private set; }
    public DreamAcceCtrl AcceCtrl { get; private set; }
	public TextureBlendController FaceTexBlender { get; private set; }
	
	/// <summary>
	/// Callback supplied through SetResetGameFunc, invoked when a reaction asks for a loop reset
	/// and when a posture change ends outside bonus mode.
	/// </summary>
	System.Action _resetGameLoop;

	CostumeChange _costume;

	//=====================================================================
	// パブリック関数 : Collider
	//=====================================================================
	// 当たり判定
	public void SetHitRandomNowPosture(){
		
		// Picks a random hit collider among those belonging to the current posture.
		ColliderCtrl.SetHitColliderRandom(NowSleepingPosture);
		
	}
	public void SetHitNowPosture(DreamColliderCtrl.JointName joint){
		
		ColliderCtrl.SetHitCollider(NowSleepingPosture, joint);
		
		
	}
	
	/// <summary>
	/// Converts the world position of the current hit collider into screen coordinates through the
	/// dream camera, giving a point usable as a simulated touch.
	/// </summary>
	public Vector2 GetDummyTouchPos(){
		
		Vector3 pos = ColliderCtrl.GetHitColliderPos();
		return CameraCtrl.WorldToScreen(pos);
		
	}
	
	//=====================================================================
	// パブリック関数 : ボーナスモード
	//=====================================================================
	public void EndBonusModeProc(){
		
		// カメラを開始姿勢に戻す
		CameraCtrl.PlayCamera(NowSleepingPosture, false);
		
		// 通常姿勢に戻す
		SetNextPostureRandom(true);
		
	}
	
	public void PlayFaceMotion(string name){
		
		// Face motions use Animator layer 2; if the requested state is already playing and has not
		// reached its end (normalizedTime below 1), it keeps running instead of restarting.
		AnimatorStateInfo state = HeadAnimator.GetCurrentAnimatorStateInfo(2);
		if(state.IsName(name) && state.normalizedTime < 1) {
			return;
		}
		
		HeadAnimator.Play(name, 2, 0.0f);
		NowFaceMotionName = name;
		
	}
	
	public void PlayResultMoveMotion() {
		// Character numbers are zero-based, so names use number + 1; for character 0 this plays
		// "hm001_ms1101", the same name PlayResultMotion builds for ResultBossMove.
		var no = (Singleton<MainSystem>.Ins.CharacterNoNow + 1).ToString();

		PlayMotion ("hm001_ms1" + no + "01");
	}

	public bool IsEndResultMoveMotion() {
		var no = (Singleton<MainSystem>.Ins.CharacterNoNow + 1).ToString();
		var motName = "hm001_ms1" + no + "01";

		// Returns true when the move motion is not the body's current state, so callers that never
		// started it are not held up.
		if (!IsSetMotion (motName)) {
			return true;
		}
		return IsEndMotion (motName);
	}

	public void StartFaceTexBlend(
		string texBaseID, string texSecondID, float[] texBlendTiming, string motID, bool isOnRimOutline)
	{
		// A blend is requested only when both texture IDs are non-empty; the rim setting is
		// applied either way.
		if(texBaseID.Length > 0 && texSecondID.Length > 0){
			FaceTexBlender.Request(
				texBaseID, texSecondID, texBlendTiming, motID, NowBodyMotionName);
		}

		FaceTexBlender.DisableRim = !isOnRimOutline;
	}
	
	public void StartFaceTexBlend(DreamTextMan.FaceType type){
		
		// Face settings come from row 4 of the result text table, indexed by the face type, and
		// reuse the last face motion name.
		var face = Singleton<DreamTextMan>.Ins.LoadResultText[4][(int)type];
		StartFaceTexBlend(
			face.FaceTexBaseID,
			face.FaceTexSecondID,
			face.FaceTexBlendTiming,
			NowFaceMotionName,
			face.IsOnRimOutline
		);
		
	}
	
	public void StartLipMotion(string setID, string vowel){
		
		// Enables lip sync for the given motion set; the vowel pattern is replaced only when a
		// non-empty one is given, otherwise the previous pattern stays.
		LipCtrl.LipEnable = true;
		LipCtrl.LipSyncMotID = setID;
		
		if(vowel.HasValue()) {
			
            LipCtrl.LipSyncPattern = vowel;
			
		}
		
	}
	
	public void SyncLipMotion(string chara){
		
		LipCtrl.ReceiveVowelsForText(chara);
		
	}
	
	public void SetResetGameFunc(System.Action action){
		
		_resetGameLoop = action;
		
	}
	
	//=====================================================================
	// パブリック関数 : 状態遷移
	//=====================================================================
	public bool IsStateNormal(){
		
		if(StateCtrl.CurrentState == State.Normal){
			return true;
		}
		
		return false;
	}
	
	public bool IsStateReaction(){
		
		if(StateCtrl.CurrentState == State.Reaction){
			return true;
		}
		
		return false;
	}
	
	public bool IsStateChange(){
		
		if(StateCtrl.CurrentState == State.Change){
			return true;
		}
		
		return false;
	}

	public void ChangeStateInit(){
		
		StateCtrl.SetState(State.Init);
	}
	
	public void ChangeStateWait(){
		
		StateCtrl.SetState(State.Wait);
	}
	
	public void ChangeStateNormal(){
		
		StateCtrl.SetState(State.Normal);
	}
	
	/// <summary>
	/// The flags are stored before SetState so that the Reaction handlers see them; the exit
	/// handler clears them again.
	/// </summary>
	public void ChangeStateReaction(bool isChangePosture, bool isResetLoop){
		
		IsChangeAfterReact = isChangePosture;
		IsResetLoopAction = isResetLoop;
		
		StateCtrl.SetState(State.Reaction);
		
	}
	
	public void ChangeStateResult(bool isFailure){
		
		IsResultFailure = isFailure;
		
		StateCtrl.SetState(State.Result);
		
	}

	public void SetCostume(UIDef.UnderWear type){
		_costume.ApplyModel(UIDef.ToCostumeNo(type));
	}
	
	//=====================================================================
	// プライベート関数 : ステートマシン
	//=====================================================================
	void SetupStateMachine(){
		
		// Registers all six states and then enters Init, whose enter handler already plays
		// motions, so this must run after SetAnimator.
		StateCtrl = new StateMachine();
		StateCtrl.SetStateMachineName(this, string.Empty);
		
		SetupStateInit();
		SetupStateWait();
		SetupStateNormal();
		SetupStateReaction();
		SetupStateChange();
		SetupStateResult();
		
		StateCtrl.SetState(State.Init);
	}
	
	void SetupStateInit(){
		
		State state = State.Init;
		System.Action enter = ()=>
		{			
			PlayFaceMotion("hm001_f0170_s");
			// Num is not a choosable posture, so no random pick is rejected as a repeat; isChange
			// false applies the chosen posture at once as a keep motion.
			NowSleepingPosture = SleepingPosture.Num;
			SetNextPostureRandom(false);
		};
		System.Action proc = ()=>
		{};
		System.Action exit = ()=>
		{};
		
		StateCtrl.Add (state, enter, proc, exit);
	}

	void SetupStateWait(){
		
		State state = State.Wait;
		System.Action enter = ()=>
		{};
		System.Action proc = ()=>
		{};
		System.Action exit = ()=>
		{};
		
		StateCtrl.Add (state, enter, proc, exit);
	}

	void SetupStateNormal(){
		
		State state = State.Normal;
		System.Action enter = ()=>
		{};
		System.Action proc = ()=>
		{};
		System.Action exit = ()=>
		{};
		
		StateCtrl.Add (state, enter, proc, exit);
	}

	void SetupStateReaction() {
		
		State state = State.Reaction;
		System.Action enter = ()=> {
			// Plays one of three random reactions for the current posture; proc then polls the
			// body layer until it ends.
			PlayReactionMotion(NowSleepingPosture);
		};
		System.Action proc = ()=> {
			// Once the reaction ends, this either starts a change to a new random posture, which
			// moves to Change, or optionally resets the game loop, returns to the keep motion and
			// goes back to Normal.
			if(IsEndReactionMotion()) {
				if(IsChangeAfterReact){
					SetNextPostureRandom(true);
				
                } else {
					if(IsResetLoopAction){
						_resetGameLoop();
					}

                    SetBasicMotion(NowSleepingPosture, BasicMotionType.Keep);
					StateCtrl.SetState(State.Normal);
				}
			}
        };
        System.Action exit = () => {
			IsChangeAfterReact = false;
			IsResetLoopAction = false;
		};

		StateCtrl.Add (state, enter, proc, exit);
	}

	void SetupStateChange(){
		
		State state = State.Change;
		System.Action enter = ()=>
		{};
		System.Action proc = ()=>
		{
			UpdateStateChange();
		};
		System.Action exit = ()=>
		{};
		
		StateCtrl.Add (state, enter, proc, exit);
	}

	void SetupStateResult(){
		
		State state = State.Result;
		System.Action enter = ()=>
		{			
			if(IsResultFailure){
				// A failed result holds the Leftward keep motion; otherwise the result keep motion
				// plays.
				SetBasicMotion(SleepingPosture.Leftward, BasicMotionType.Keep);
            } else {
				PlayResultMotion(MotionType.ResultKeep);
            }
        };
        System.Action proc = ()=>
		{};
		System.Action exit = ()=>
		{
			IsResultFailure = false;
		};
		
		StateCtrl.Add (state, enter, proc, exit);
	}
	
	
	//=====================================================================
	// プライベート関数 : 姿勢遷移
	//=====================================================================
	void UpdateStateChange() {

		// In the first half, once the old posture's ToReference motion ends, the next posture's
		// FromReference starts and the camera follows in bonus mode. In the second half, once that
		// ends, the keep motion loops, the next posture becomes current, the loop resets outside
		// bonus mode and the state returns to Normal. NowSleepingPosture changes only here, so the
		// first check still uses the old posture.
		if(NowBasicMotionType == BasicMotionType.ToReference &&
			IsEndChangeMotion(NowSleepingPosture, BasicMotionType.ToReference)) {

			SetBasicMotion(NextSleepingPosture, BasicMotionType.FromReference);
			
			if(Singleton<DreamMan>.Ins.IsBonus) {
				CameraCtrl.PlayCamera(NextSleepingPosture, true);
			}
			
        } else if(NowBasicMotionType == BasicMotionType.FromReference &&
            	  IsEndChangeMotion(NextSleepingPosture, BasicMotionType.FromReference)) {

			SetBasicMotion(NextSleepingPosture, BasicMotionType.Keep);
			NowSleepingPosture = NextSleepingPosture;
			
			if(!Singleton<DreamMan>.Ins.IsBonus) {
				_resetGameLoop();
			}
			
			StateCtrl.SetState(State.Normal);
		}
	}
	public void SetNextPostureRandom(bool isChange) {

        do {
			// Unity's integer Random.Range excludes the maximum, so values 0 to 4 are drawn,
			// Personal included; the loop redraws until the result differs from the current
			// posture.
			NextSleepingPosture = (SleepingPosture)Random.Range((int)SleepingPosture.Upward, (int)SleepingPosture.Num);
		} while(NextSleepingPosture == NowSleepingPosture);
		
		// With isChange the old posture leaves through its ToReference motion and the Change state
		// finishes the move; without it the new posture's keep motion starts at once.
		if(isChange){
			SetBasicMotion(NowSleepingPosture, BasicMotionType.ToReference);
			StateCtrl.SetState(State.Change);
        } else {
			NowSleepingPosture = NextSleepingPosture;
			SetBasicMotion(NowSleepingPosture, BasicMotionType.Keep);
		}
	}

	/// <summary>
	/// Same two paths as SetNextPostureRandom, but with a given posture instead of a random one.
	/// </summary>
	public void SetNextPosture(SleepingPosture pose, bool isChange) {
		NextSleepingPosture = pose;

		if(isChange){
			SetBasicMotion(NowSleepingPosture, BasicMotionType.ToReference);
			StateCtrl.SetState(State.Change);
		} else {
			NowSleepingPosture = NextSleepingPosture;
			SetBasicMotion(NowSleepingPosture, BasicMotionType.Keep);
		}
	}

	void SetBasicMotion(SleepingPosture type, BasicMotionType state) {
		
		// Personal is offset by the character number, so character 2 gives type 6. Rightward with
		// Keep yields "hm001_ms0102_s", and Upward with ToReference yields "hm001_ms0003".
		if(type == SleepingPosture.Personal){
			type += Singleton<MainSystem>.Ins.CharacterNoNow;
		}
			
		string motName = "hm001_ms0" + (int)type;

		if(state == BasicMotionType.FromReference) {
			motName += "01";
        } else if(state == BasicMotionType.Keep) {
			motName += "02_s";
        } else if(state == BasicMotionType.ToReference) {
			motName += "03";
		}
		
		PlayMotion(motName);
		
		NowBasicMotionType = state;
	}
	
	
	//=====================================================================
	// プライベート関数 : アニメーション
	//=====================================================================
	void PlayReactionMotion(SleepingPosture type) {
		
		if(type == SleepingPosture.Personal){
			type += Singleton<MainSystem>.Ins.CharacterNoNow;
		}
		
		// no is 0, 1 or 2; for example Downward with no 2 gives "hm001_ms0312".
		int no = Random.Range(0, 3);
		string motName = "hm001_ms0" + (int)type + "1" + no.ToString();
		
		PlayMotion(motName);
	}
	
	void PlayResultMotion(MotionType type) {
		
		// For character number 0 (chara "1"), ResultKeep gives "hm001_ms1010_s", ResultBossMove
		// gives "hm001_ms1101" and ResultBossKeep gives "hm001_ms1102_s".
		string motName = "hm001_ms1";
		string chara = (Singleton<MainSystem>.Ins.CharacterNoNow + 1).ToString();
		if(type == MotionType.ResultKeep){
			motName += "0" + chara + "0_s";
		} else if(type == MotionType.ResultBossMove){
			motName += chara + "01";
		} else if(type == MotionType.ResultBossKeep){
			motName += chara + "02_s";
		}
		
		PlayMotion(motName);
	}
	void SetAnimator(){
		
		// The body prefab is shared, while the face prefab is chosen by the one-based character
		// number, for example "hm101" for character 0.
		int chara = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		
		GameObject body = Instantiate(
			AB.AssetBundleManager.LoadAsset("Prefabs/Dream/hm001")) as GameObject;
		GameObject face = Instantiate(
			AB.AssetBundleManager.LoadAsset("Prefabs/Dream/hm10" + chara.ToString())) as GameObject;
			
		body.name = "hm001";
		face.name = "hm10" + chara.ToString();
		
		body.transform.SetParent(transform);
		face.transform.SetParent(transform);
		
		BodyAnimator = body.GetComponent<Animator>();
		HeadAnimator = face.GetComponent<Animator>();

		// The blender is a child object found by name; its target mesh is the face00 renderer
		// inside the spawned face model.
		FaceTexBlender = transform.FindChild("FacialTexBlend").GetComponent<TextureBlendController>();
		FaceTexBlender.BlendMesh = face.GetDeepChildObject("he0100/face00").
			GetComponent<SkinnedMeshRenderer>();
	}

	void PlayMotion(string name){
		
		// Body and face play the same state name on layer 0 from its start so that they stay in
		// step; face motions run separately on layer 2.
		BodyAnimator.Play(name, 0, 0.0f);
		NowBodyMotionName = name;
	
		HeadAnimator.Play(name, 0, 0.0f);
		
	}
	
	bool IsEndReactionMotion(){
	
		return IsEndMotion(NowBodyMotionName);
	}
	
	/// <summary>
	/// Builds the same name as SetBasicMotion for ToReference or FromReference; any other phase
	/// returns false, so a Keep phase never counts as ended.
	/// </summary>
	bool IsEndChangeMotion(SleepingPosture type, BasicMotionType state){
		
		if(type == SleepingPosture.Personal){
			type += Singleton<MainSystem>.Ins.CharacterNoNow;
		}
			
		string motName = "hm001_ms0" + (int)type;
		
		if(state == BasicMotionType.FromReference) {
			motName += "01";
		} else if(state == BasicMotionType.ToReference) {
			motName += "03";
		} else {
			return false;
		}
		
		return IsEndMotion(motName);
	}
	
	bool IsEndMotion(string name){
		
		AnimatorStateInfo state = BodyAnimator.GetCurrentAnimatorStateInfo(0);
		// A motion counts as ended only when it is the current body state on layer 0 and
		// normalizedTime has reached 1; for a looping state this stays true after the first cycle.
		if(state.IsName(name) && state.normalizedTime >= 1) {
			return true;
		}
		
		return false;
	}
	
	bool IsSetMotion(string name) {
		var state = BodyAnimator.GetCurrentAnimatorStateInfo(0);
		
		if(state.IsName(name)) {
			return true;
		}
		
		return false;
	}
	
	//=====================================================================
	// Unityの処理
	//=====================================================================
	void Awake() {
		
		// The camera is a sibling object named DreamCamera under the same parent.
		CameraCtrl = transform.parent.FindChild("DreamCamera").GetComponent<DreamCameraCtrl>();
		ColliderCtrl = GetComponent<DreamColliderCtrl>();
		AcceCtrl = GetComponent<DreamAcceCtrl>();
		LipCtrl = GetComponent<LipController>();
		
		NowBodyMotionName = string.Empty;
		NowFaceMotionName = string.Empty;
		
		SetAnimator();

		// Scene 表示のレンダラのカリングを無効に。
		var renders = transform.parent.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (var r in renders) {
			r.updateWhenOffscreen = true;
		}

		_costume = GetComponent<CostumeChange> ();
	}

	void Start() {
		
		SetupStateMachine();
		
		var group = GetComponent<AnimatorGroup>();
		group.IsFixNullPosition = false;
		
	}

	void Update() {
		
		// Runs the current state's proc each frame; only Reaction and Change have non-empty procs.
		StateCtrl.UpdateState();
		
	}
	
}
