/*
 * Empty MonoBehaviour; its RequireComponent attribute makes Unity add a DebugConsole alongside it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Random = UnityEngine.Random;


[RequireComponent( typeof( DebugConsole ) )]
public class DebugWindow : MonoBehaviour
{

}
