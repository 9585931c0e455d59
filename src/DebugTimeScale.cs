/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;



using Random = UnityEngine.Random;



public class DebugTimeScale : MonoBehaviour {

}
