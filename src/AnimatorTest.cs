/*
 * When function runs, it looks up an AnimatorGroup on this object and, if one exists, cross-fades
 * it to the state named by _name.
 */
using UnityEngine;

public class AnimatorTest : MonoBehaviour {
	public string _name;
	[Button("function", "Trigger")]public int btnfunc;

	public void function()
	{
		AnimatorGroup ag =  GetComponent<AnimatorGroup>();
		if(ag)
		{
			ag.CrossFade(_name, 0.25f, 0);
		}
	}

	void Start () {
	}
	void Update () {
	}
}
