/*
 * Removes this component in Start and leaves its GameObject in place.
 */
using UnityEngine;

public class DebugTouchDisplay : MonoBehaviour {
    void Start()
    {
        Destroy(this);
    }
}
