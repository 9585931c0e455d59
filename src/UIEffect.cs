/*
 * Destroys its object once TargetAnimator's layer-0 state is TargetState and that state's
 * normalizedTime passes lifenormalizetime; for example, 2.0 destroys it after two loops.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour {

	void Update ()
	{
		if( TargetAnimator == null ){ return; }

		AnimatorStateInfo	animState	= TargetAnimator.GetCurrentAnimatorStateInfo( 0 );
		// fullPathHash includes the layer name, so TargetState must be the full path, for example
		// "Base Layer.Effect".
		if( animState.fullPathHash == Animator.StringToHash( TargetState ) )
		{
			if( animState.normalizedTime > lifenormalizetime )
			{
				Destroy( gameObject );
			}
		}
	}

	[Header("対象のアニメーター")]
	public Animator TargetAnimator;

	[Header("対象のステート")]
	public string TargetState;

	[Header("消滅タイミング（アニメーションのループ数）")]
	public float lifenormalizetime;
}
