/*
 * Maps the message Sabot animator's layer-0 fullPathHash to a three-state enum and back, and reads
 * the current state from an Animator.
 */
using UnityEngine;

public static class AnimState_MessageSabot {
	public enum States {
		Base_Layer_messageSabotEnter = 0,
		Base_Layer_messageSabotStay = 1,
		Base_Layer_messageSabotDisable = 2,
	}
	public static readonly int EnterHash = 2024927082;
	public static readonly int StayHash = -29676382;
	public static readonly int Base_Layer_messageSabotEnter = 2106332643;
	public static readonly int Base_Layer_messageSabotStay = -1013533083;
	public static readonly int Base_Layer_messageSabotDisable = 936462832;
	/// <summary>
	/// Only Enter and Stay are tested, so every other hash, whether it belongs to Disable or is
	/// unknown, returns Disable.
	/// </summary>
	public static States HashToState(int hash) {
		if (hash == Base_Layer_messageSabotEnter) return States.Base_Layer_messageSabotEnter;
		if (hash == Base_Layer_messageSabotStay) return States.Base_Layer_messageSabotStay;
		return States.Base_Layer_messageSabotDisable;
	}
	/// <summary>
	/// The default arm covers Disable and any enum value outside 0 to 2.
	/// </summary>
	public static int StateToHash(States state) {
		switch (state) {
			case States.Base_Layer_messageSabotEnter: return Base_Layer_messageSabotEnter;
			case States.Base_Layer_messageSabotStay: return Base_Layer_messageSabotStay;
			default: return Base_Layer_messageSabotDisable;
		}
	}
	public static States GetCurrentState(Animator animator) {
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return HashToState(hash);
	}
}
