/*
 * Holds layer-0 fullPathHash values for a door animator's idle state and two other states, with no
 * lookup methods.
 */
using UnityEngine;

public static class AnimState_Door {
	public static readonly int Base_Layer_Idle = 1432961145;
	public static readonly int Base_Layer_hm001_km5000_r001_00_k = 889254184;
	public static readonly int Base_Layer_hm001_km5010_r001_00_k = -1364869817;
}
