using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty screen component.
/// </summary>
public class UISabotMainMenu : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
	
	}


	// Update is called once per frame
	void Update ()
	{
	
	}
}
