/*
 * Maps Animator state hashes for a map-icon button to an enum and back. GetCurrentState reads the
 * fullPathHash of layer 0 and passes it to HashToState, and StateToHash does the reverse lookup
 * over the same Base_Layer_ fields.
 */
using UnityEngine;

public static class AnimState_Btn_MapIcon00 {
	public enum States {
		Base_Layer_Normal = 0,
		Base_Layer_Disabled = 1,
		Base_Layer_Highlighted = 2,
		Base_Layer_Pressed = 3,
		Base_Layer_Tutorial = 4,
		Base_Layer_Open = 5,
		Base_Layer_PreOpen = 6,
	}
	public static readonly int NormalHash = 640249298;
	public static readonly int HighlightedHash = -1506621694;
	public static readonly int PressedHash = -722894362;
	public static readonly int DisabledHash = 2106068149;
	public static readonly int TutorialHash = 1058905535;
	public static readonly int OpenHash = 71445658;
	public static readonly int PreOpenHash = -1937272392;
	/// <summary>
	/// Base_Layer_Normal has the same value as AnimState_SABOTChara.Base_Layer_Normal, and
	/// Base_Layer_Open the same as AnimState_EyeFade.Base_Layer_Open.
	/// </summary>
	public static readonly int Base_Layer_Normal = 622510993;
	public static readonly int Base_Layer_Disabled = -1749901905;
	public static readonly int Base_Layer_Highlighted = 433423271;
	public static readonly int Base_Layer_Pressed = 994026082;
	public static readonly int Base_Layer_Tutorial = -718861147;
	public static readonly int Base_Layer_Open = 759002824;
	public static readonly int Base_Layer_PreOpen = 1666298428;
	/// <summary>
	/// A hash that matches none of the first six fields, including one from another layer, falls
	/// through to Base_Layer_PreOpen, so an unknown state cannot be told apart from PreOpen.
	/// </summary>
	public static States HashToState(int hash) {
		if (hash == Base_Layer_Normal) return States.Base_Layer_Normal;
		if (hash == Base_Layer_Disabled) return States.Base_Layer_Disabled;
		if (hash == Base_Layer_Highlighted) return States.Base_Layer_Highlighted;
		if (hash == Base_Layer_Pressed) return States.Base_Layer_Pressed;
		if (hash == Base_Layer_Tutorial) return States.Base_Layer_Tutorial;
		if (hash == Base_Layer_Open) return States.Base_Layer_Open;
		return States.Base_Layer_PreOpen;
	}
	/// <summary>
	/// The default arm handles PreOpen itself and also any integer cast to States outside 0 to 6,
	/// and returns the PreOpen hash for all of them.
	/// </summary>
	public static int StateToHash(States state) {
		switch (state) {
			case States.Base_Layer_Normal: return Base_Layer_Normal;
			case States.Base_Layer_Disabled: return Base_Layer_Disabled;
			case States.Base_Layer_Highlighted: return Base_Layer_Highlighted;
			case States.Base_Layer_Pressed: return Base_Layer_Pressed;
			case States.Base_Layer_Tutorial: return Base_Layer_Tutorial;
			case States.Base_Layer_Open: return Base_Layer_Open;
			default: return Base_Layer_PreOpen;
		}
	}
	public static States GetCurrentState(Animator animator) {
		int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return HashToState(hash);
	}
}
