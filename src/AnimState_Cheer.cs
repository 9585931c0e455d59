/*
 * Gives a two-way lookup between layer-0 fullPathHash values and the State enum for a cheer
 * animator, plus a helper that reads the current state. Unlike the other lookups here, it uses
 * const fields so that HashToState can switch on them. It also keeps State._Invalid (0) for
 * anything it does not recognise, in both directions.
 */
using UnityEngine;

public static class AnimState_Cheer {
	public enum State : int {
		/// <summary>
		/// _Invalid is 0, so default(State) and an unassigned field both read as invalid; the other
		/// members number 1 to 12 in declaration order.
		/// </summary>
		_Invalid = 0,
		Base_Layer_Store,
		Base_Layer_Use,
		Base_Layer_hm001_km1020,
		Base_Layer_hm001_km1010,
		Base_Layer_hm001_km1030,
		Base_Layer_hm001_km1040,
		Base_Layer_hm001_km1221_r001_01,
		Base_Layer_Stand,
		Base_Layer_hm001_km1223_r001_01,
		Base_Layer_hm001_km1501_r001_01,
		Base_Layer_hm001_km1503_r001_01,
		Base_Layer_hm001_km1502_s_r001_01,
	}
	/// <summary>
	/// These must be const rather than static readonly because HashToState uses them as case
	/// labels, and every value must stay distinct or that switch will not compile.
	/// </summary>
	public const int Base_Layer_Store = -1143326479;
	public const int Base_Layer_Use = 175063250;
	public const int Base_Layer_hm001_km1020 = 372534590;
	public const int Base_Layer_hm001_km1010 = 1025064701;
	public const int Base_Layer_hm001_km1030 = 254762111;
	public const int Base_Layer_hm001_km1040 = 1081002680;
	public const int Base_Layer_hm001_km1221_r001_01 = -753047845;
	public const int Base_Layer_Stand = 540309552;
	public const int Base_Layer_hm001_km1223_r001_01 = -34910627;
	public const int Base_Layer_hm001_km1501_r001_01 = -19684507;
	public const int Base_Layer_hm001_km1503_r001_01 = -802845725;
	public const int Base_Layer_hm001_km1502_s_r001_01 = -434527962;
	/// <summary>
	/// A hash that is not listed here returns _Invalid rather than a real state.
	/// </summary>
	public static State HashToState(int hash) {
		switch (hash) {
			case Base_Layer_Store: return State.Base_Layer_Store;
			case Base_Layer_Use: return State.Base_Layer_Use;
			case Base_Layer_hm001_km1020: return State.Base_Layer_hm001_km1020;
			case Base_Layer_hm001_km1010: return State.Base_Layer_hm001_km1010;
			case Base_Layer_hm001_km1030: return State.Base_Layer_hm001_km1030;
			case Base_Layer_hm001_km1040: return State.Base_Layer_hm001_km1040;
			case Base_Layer_hm001_km1221_r001_01: return State.Base_Layer_hm001_km1221_r001_01;
			case Base_Layer_Stand: return State.Base_Layer_Stand;
			case Base_Layer_hm001_km1223_r001_01: return State.Base_Layer_hm001_km1223_r001_01;
			case Base_Layer_hm001_km1501_r001_01: return State.Base_Layer_hm001_km1501_r001_01;
			case Base_Layer_hm001_km1503_r001_01: return State.Base_Layer_hm001_km1503_r001_01;
			case Base_Layer_hm001_km1502_s_r001_01: return State.Base_Layer_hm001_km1502_s_r001_01;
		}
		return State._Invalid;
	}
	/// <summary>
	/// _Invalid or an out-of-range cast returns 0, which matches none of the constants, so
	/// StateToHash(HashToState(h)) gives back h only for the twelve listed hashes.
	/// </summary>
	public static int StateToHash(State state) {
		switch (state) {
			case State.Base_Layer_Store: return Base_Layer_Store;
			case State.Base_Layer_Use: return Base_Layer_Use;
			case State.Base_Layer_hm001_km1020: return Base_Layer_hm001_km1020;
			case State.Base_Layer_hm001_km1010: return Base_Layer_hm001_km1010;
			case State.Base_Layer_hm001_km1030: return Base_Layer_hm001_km1030;
			case State.Base_Layer_hm001_km1040: return Base_Layer_hm001_km1040;
			case State.Base_Layer_hm001_km1221_r001_01: return Base_Layer_hm001_km1221_r001_01;
			case State.Base_Layer_Stand: return Base_Layer_Stand;
			case State.Base_Layer_hm001_km1223_r001_01: return Base_Layer_hm001_km1223_r001_01;
			case State.Base_Layer_hm001_km1501_r001_01: return Base_Layer_hm001_km1501_r001_01;
			case State.Base_Layer_hm001_km1503_r001_01: return Base_Layer_hm001_km1503_r001_01;
			case State.Base_Layer_hm001_km1502_s_r001_01: return Base_Layer_hm001_km1502_s_r001_01;
		}
		return 0;
	}
	public static State GetCurrentState(Animator animator) {
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return HashToState(hash);
	}
}
