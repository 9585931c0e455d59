/*
 * Empty Start and Update; this component adds no behaviour.
 */
using UnityEngine;

public class ExitMonitor : MonoBehaviour {

	public void Start () {
	
	}
	
	public void Update () {
	
	}
}
