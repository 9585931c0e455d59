/*
 * Empty MonoBehaviour that implements IDebugNonStop and declares no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


using Random = UnityEngine.Random;



public class DebugConsole : MonoBehaviour, IDebugNonStop
{

}
