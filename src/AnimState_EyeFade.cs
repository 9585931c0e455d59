/*
 * Holds fullPathHash values for an eye-fade animator's open and close states and its two wait
 * states, with no conversion helpers.
 */
using UnityEngine;

public static class AnimState_EyeFade {
	public static readonly int Base_Layer_Open = 759002824;
	public static readonly int Base_Layer_Close = 1468850498;
	public static readonly int Base_Layer_Wait_Open = 2864802;
	public static readonly int Base_Layer_Wait_Close = -87654460;
}
