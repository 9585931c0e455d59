/*
 * Converts between a SABOT character animator's layer-0 fullPathHash values and a four-state enum,
 * with GetCurrentState combining the Animator read and the lookup.
 */
using UnityEngine;

public static class AnimState_SABOTChara {
	public enum States {
		Base_Layer_Normal = 0,
		Base_Layer_SaboDrag = 1,
		Base_Layer_SaboNew = 2,
		Base_Layer_SaboHead = 3,
	}
	public static readonly int isNewHash = -2023409948;
	public static readonly int onTapHash = 1106196999;
	/// <summary>
	/// Same value as AnimState_Btn_MapIcon00.Base_Layer_Normal.
	/// </summary>
	public static readonly int Base_Layer_Normal = 622510993;
	public static readonly int Base_Layer_SaboDrag = -887263613;
	public static readonly int Base_Layer_SaboNew = -1887974432;
	public static readonly int Base_Layer_SaboHead = 27997556;
	/// <summary>
	/// There are three explicit checks, and any other hash reports SaboHead, so an unrecognised
	/// state cannot be told apart from SaboHead.
	/// </summary>
	public static States HashToState(int hash) {
		if (hash == Base_Layer_Normal) return States.Base_Layer_Normal;
		if (hash == Base_Layer_SaboDrag) return States.Base_Layer_SaboDrag;
		if (hash == Base_Layer_SaboNew) return States.Base_Layer_SaboNew;
		return States.Base_Layer_SaboHead;
	}
	/// <summary>
	/// The default arm returns the SaboHead hash for SaboHead and for any value outside 0 to 3.
	/// </summary>
	public static int StateToHash(States state) {
		switch (state) {
			case States.Base_Layer_Normal: return Base_Layer_Normal;
			case States.Base_Layer_SaboDrag: return Base_Layer_SaboDrag;
			case States.Base_Layer_SaboNew: return Base_Layer_SaboNew;
			default: return Base_Layer_SaboHead;
		}
	}
	public static States GetCurrentState(Animator animator) {
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return HashToState(hash);
	}

}
