/*
 * Flies a touch icon into a bonus target when the parent UIDreamTouchGauge raises PlayBonusAnim,
 * then returns it when the flag clears. Update finds the controller lazily and starts the flight
 * on the flag's rising edge. iTween moves the icon along a two-point path and calls animEnd on
 * completion. animEnd emits a gauge effect, plays the heart-hit animation and moves the icon off
 * screen. Icon particles are emitted on each frame of the flight.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDreamGameTouchIcon : UIMonoBehaviour
{
	/// <summary>
	/// True from the start of a flight until the icon returns to its default position.
	/// </summary>
	private bool _state = false;

	[SerializeField] private Camera _dreamCamera = null;

	private UIDreamTouchGauge _controller = null;

	private Vector3 _defaultPosition = Vector3.zero;
	private Vector3 _targetPosition  = Vector3.zero;

	[SerializeField] private float _delayTime = 0f;

	private ParticleSystem _iconEffect= null;
	private ParticleSystem _gaugeEffect = null;

	[SerializeField] private Animator _bonusAnim = null;

	/// <summary>
	/// True while no flight is in progress; the return only happens once the flight has finished.
	/// </summary>
	private bool _animEnd=true;

	void Awake ()
	{
		_iconEffect  = GetDeepChildComponent<ParticleSystem>("DreamTouchIconEffect");
		_gaugeEffect = GetDeepChildComponent<ParticleSystem>("DreamHyperGaugeEffect");
	}

	void Update () 
	{
		// The parent is polled each frame until the component is found, and nothing runs before
		// that.
		if( _controller == null ){
			setParentController();
		}
		if( _controller == null ){
			return;
		}
		if( ! _state && _controller.PlayBonusAnim ){
			animStart();
		}else if( _state && ! _controller.PlayBonusAnim && _animEnd ){
			returnDefault();
		}

		if( _state && ! _animEnd )
		{
			SetOverEffect(_iconEffect);
		}
	}

	void setParentController(){
		_controller = transform.parent.GetComponent<UIDreamTouchGauge>();
	}
	void animStart(){
		UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
		// A fully transparent icon never starts a flight, so the flag stays unanswered for it.
		if ( image.color.a <= 0 ){
			return;
		}
		_state = true;
		_animEnd = false;
		_defaultPosition = transform.position;

		Vector3[] positions = new Vector3[2];
		// The first waypoint lifts the icon left by 60 and up by a random 40 to 100 units before
		// it heads to the target.
		positions[0]= _defaultPosition + new Vector3(-60, Random.Range(40f,100f) , 0);
		_targetPosition = _bonusAnim.transform.position;
		positions[1]= _targetPosition;

		// iTween calls "animEnd" by name when the 0.6-second move finishes, after a delay of half
		// of _delayTime.
		iTween.MoveTo(gameObject, iTween.Hash("path", positions, "time", 0.6f, "delay", _delayTime / 2, "oncomplete", "animEnd", "easeType", "easeInQuad"));
	}

	void animEnd(){
		// The guard makes a repeated completion call do nothing.
		if( _animEnd ) return;

		_animEnd= true;

		SetOverEffect(_gaugeEffect);
		_bonusAnim.Play("DreamHyperHeartHit");
		// The icon is parked far off screen until returnDefault restores the position saved when
		// the flight began.
		transform.position = new Vector3(-10000, 0, 0);
	}

	void returnDefault(){
		transform.position = _defaultPosition;
		_state = false;
	}

	//画面上にパーティクルを出す
	public void SetOverEffect(ParticleSystem effect)
	{
		float dist = 15f;
		// Uses the icon's own position offset 15 units along the camera's forward vector and emits
		// three particles each call.
		Vector3 target = _dreamCamera.ScreenToWorldPoint(transform.position + _dreamCamera.transform.forward * dist);

		effect.transform.position = target;
		effect.Emit(3);
	}

}
