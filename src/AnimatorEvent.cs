/*
 * Toggles a named bool parameter on the Animator this component requires, fetching that Animator
 * and caching it on first use.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorEvent : MonoBehaviour {

	private Animator _animator = null;
	public  Animator animator{
		get{
			_animator = _animator ?? GetComponent<Animator>();
			return _animator;
		}
	}

	public void SetBoolSwitch( string id ){
		if( animator!=null ){
			bool val = animator.GetBool(id);
			animator.SetBool(id, !val );
		}
	}

}
