using UnityEngine;

/// <summary>
/// Holds no state or behaviour; both methods are empty.
/// </summary>
public class UIMapArrow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
