/*
 * Mirrors a door's Animator into the State enum and drives it back. Update reads the layer-0 state
 * hash each frame and turns it into CurrentState through ParseStateHash. SetState and ResetState
 * work the other way, turning a State into an AnimState_Door hash through GetHash and then
 * crossfading or jumping to it.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{
	// 定数.
	public enum State
	{
		Idle,	// 待機
		Active_Ont_To_In,
		Active_In_To_Out,
	}

	// 現在の制御状態.
	public State CurrentState;

	// アニメーター格納用.
	private Animator _animator;


	/// <summary>アニメーター格納用(キャッシュを含む)</summary>
	public Animator animator
	{
		get {
			// The Animator is looked up on first use and kept; later reads return the cached one.
			_animator = _animator ?? GetComponent<Animator>();
			return _animator;
		}
	}


	public float transitionDuration = 0.25f;		// デフォルトのステートへのクロスフェードの遷移時間（-1：自動、0〜：秒）


	// 初期化.
	void Start ()
	{
	}


	/// <summary>
	/// Runs every frame, so CurrentState trails the Animator by at most one frame, and ResetState
	/// relies on that value.
	/// </summary>
	void Update ()
	{
		// 現在のステート判定.
		CurrentState = GetCurrentMotion();
	}



	/// <summary>
	/// 現在のステート取得
	/// </summary>
	/// <returns></returns>
    private State GetCurrentMotion()
    {
		// 現在のステート番号取得.
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

		return ParseStateHash(hash);
    }


	/// <summary>
	/// 指定されたステートハッシュに対応するステートを返す(未対応のハッシュ値の場合はIdle状態にする)
	/// </summary>
	/// <param name="hash">Hash.</param>
	public static State ParseStateHash(int hash)
    {
	    // Any hash not listed here falls through to Idle, so Idle also stands for every Animator
	    // state without its own entry.
	    if (hash == AnimState_Door.Base_Layer_Idle)
	        return State.Idle;

	    else if (hash == AnimState_Door.Base_Layer_hm001_km5000_r001_00_k)
	        return State.Active_Ont_To_In;

	    else if (hash == AnimState_Door.Base_Layer_hm001_km5010_r001_00_k)
	        return State.Active_In_To_Out;

	    else
			return State.Idle;
    }


	/// <summary>
	/// ステートに対応するハッシュ値を返す
	/// </summary>
	/// <returns></returns>
	public int GetHash(State state)
	{
		int hash = 0;

		// This is the inverse of ParseStateHash, and any enum value without a case maps to the
		// Idle hash.
		switch(state)
		{
		case(State.Idle):
			hash = AnimState_Door.Base_Layer_Idle;
            break;
		case(State.Active_Ont_To_In):
			hash = AnimState_Door.Base_Layer_hm001_km5000_r001_00_k;
			break;
		case(State.Active_In_To_Out):
			hash = AnimState_Door.Base_Layer_hm001_km5010_r001_00_k;
			break;
		default:
			hash = AnimState_Door.Base_Layer_Idle;
			break;
		}
		return hash;
	}



	/// <summary>
	/// ステート切り替え
	/// </summary>
	/// <param name="state"></param>
	public void SetState(State state)
    {
		animator.CrossFade(GetHash(state), transitionDuration, 0);
    }


	/// <summary>
	/// 初期化
	/// </summary>
	public void ResetState()
	{
		// The call does nothing when already Idle; otherwise Play jumps to Idle on layer 0 with no
		// blend, unlike the crossfade in SetState.
		if(CurrentState == State.Idle)
			return;
		animator.Play(GetHash(State.Idle), 0);
	}

}
