/*
 * Plays a touch-feedback animation and particle effect at a given position, picking both by
 * rating. Awake builds 20 good-rating particle systems by cloning one child under the grandparent
 * transform. Normal and bad ratings reuse single systems. SetOverEffect converts the position
 * through the dream camera and doubles this object's scale when the camera's field of view is
 * under 30 degrees.
 */
using UnityEngine;

public class UIDreamGameTouchEffect : UIMonoBehaviour {
	public enum Type
	{
		Good,
		Normal,
		Bad,
	}

	private Animator _animator = null;

	private Vector3 _localScale;

	private Vector3 _localScaleEffect;

	[SerializeField] private Camera _dreamCamera = null;

	private ParticleSystem _badEffect;
	private ParticleSystem _normalEffect;
	private ParticleSystem[] _goodEffect;
	private int _effectCnt;

	private void Awake()
	{
		_animator = GetComponent<Animator>();

		// The first slot is the scene child; the rest are clones named with a two-digit suffix.
		_goodEffect = new ParticleSystem[20];

		_badEffect = GetDeepChildComponent<ParticleSystem>("DreamTouchEffectBad");
		_normalEffect = GetDeepChildComponent<ParticleSystem>("DreamTouchEffectNormal");
		_goodEffect[0] = GetDeepChildComponent<ParticleSystem>("DreamTouchEffectGood");

		for( int i = 1 ; i < _goodEffect.Length ; i++ ){
			GameObject go = GameObjectExtensions.Clone(_goodEffect[0].gameObject, _goodEffect[0].name + i.ToString("D2"));
			go.transform.parent = this.transform.parent.parent;
			_goodEffect[i] = go.GetComponent<ParticleSystem>();
		}
		_effectCnt = 0;

		_localScale = transform.localScale;
		_localScaleEffect = _goodEffect[0].transform.localScale;
	}

	//****パブリック*********

	public void SetEffect(Type type, Vector3 pos)
	{
		transform.position = pos;

		//アニメを選択
		var animName = "DreamEffectNormal";
		switch(type)
		{
			case Type.Good   :animName = "DreamEffectHigh";SetGoodEffect(pos);break;
			case Type.Normal :animName = "DreamEffectMid";SetOverEffect(this._normalEffect, pos);break;
			case Type.Bad    :animName = "DreamEffectLow";SetOverEffect(_badEffect, pos);break;
		}
		_animator.Play(animName, 0, 0);
	}

	private void SetGoodEffect(Vector3 pos){

		SetOverEffect( this._goodEffect[_effectCnt], pos );

		_effectCnt++;
		// The index wraps at 10, so calls cycle through slots 0 to 9.
		_effectCnt = _effectCnt % 10;

	}

	private void SetOverEffect(ParticleSystem effect, Vector3 pos){

		float dist = 1;
		// The point passed in is offset by the camera's forward vector before conversion, which
		// also sets the depth used for the conversion.
		Vector3 target = _dreamCamera.ScreenToWorldPoint(pos + _dreamCamera.transform.forward * dist);

		effect.transform.position = target;

		// Only this object's scale depends on the field of view; the effect's scale is always
		// reset to the first good effect's original scale.
		if( _dreamCamera.fieldOfView < 30){
			transform.localScale = _localScale * 2;
			effect.transform.localScale = _localScaleEffect;
		}else{
			transform.localScale = _localScale;
			effect.transform.localScale = _localScaleEffect;
		}

		effect.Play();
	}
}
