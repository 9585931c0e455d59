/*
 * Exposes two public static strings, Date and Version, which any code can read or reassign.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class RevVer
{

    public static string Date = @"0723_1421" + "  +";

    public static string Version = @"rev_ver. 6741";

}
