/*
 * Holds one public static string, Serial.Value, which any code can read or reassign because it is
 * not readonly.
 */
using UnityEngine;

using Random = UnityEngine.Random;
namespace BravoTor
{
    public class Serial
    {

        public static string Value = @"}A7poA.Xqs.X-.fX^q..s.";
    }
}
