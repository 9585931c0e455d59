/*
 * Converts between the check dialog's layer-0 fullPathHash values and a two-member enum, and reads
 * the current state from an Animator.
 */
using UnityEngine;

public static class AnimState_CheckDialog {
	public enum States {
		Base_Layer_CheckDialog = 0,
		Base_Layer_CheckDialogNorm = 1,
	}
	public static readonly int OpenTriggerHash = 1129399936;
	public static readonly int CloseTriggerHash = 1603616797;
	public static readonly int Base_Layer_CheckDialog = 1809107320;
	public static readonly int Base_Layer_CheckDialogNorm = 953149417;
	/// <summary>
	/// Any hash other than Base_Layer_CheckDialog, whether known or not, maps to CheckDialogNorm.
	/// </summary>
	public static States HashToState(int hash) {
		if (hash == Base_Layer_CheckDialog) return States.Base_Layer_CheckDialog;
		return States.Base_Layer_CheckDialogNorm;
	}
	public static int StateToHash(States state) {
		switch (state) {
			case States.Base_Layer_CheckDialog: return Base_Layer_CheckDialog;
			default: return Base_Layer_CheckDialogNorm;
		}
	}
	public static States GetCurrentState(Animator animator) {
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return HashToState(hash);
	}
}
