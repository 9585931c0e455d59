/*
 * Fires an Animator trigger once after Lifetime seconds of Updates, and destroys KillObject when
 * the component is disabled.
 */
using UnityEngine;

public class AnimatorAwake : MonoBehaviour {

	float _cnt = 0;
	public float Lifetime;
	public string TriggerString;
	public Animator animator;
	public GameObject KillObject;

	bool isTriggered = false;

	// Use this for initialization
	void Start () {
		// Start runs only once per component, so after the trigger has fired, disabling and
		// re-enabling the component does not re-arm the timer.
		isTriggered = false;
		_cnt = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (!isTriggered ) {
			_cnt += Time.deltaTime;
			if( _cnt > Lifetime){
				animator.SetTrigger(TriggerString);
				isTriggered = true;
			}
		}
	}

	public void OnEnable(){
	}

	public void OnDisable(){
		if( KillObject ){
			GameObject.Destroy(KillObject);
		}

	}

}
