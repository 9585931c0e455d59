/*
 * Copies a Toggle's isOn into the Animator bool parameter named by id whenever the value changes,
 * checking once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0108
/// <summary>
/// ToggleのOn/OffにAnimatorのBoolのパラメーターを連動させます
/// </summary>
[RequireComponent(typeof(Toggle))]
[RequireComponent(typeof(Animator))]
public class ToggleAnimator :MonoBehaviour 
{
	/// <summary>
	/// Boolのパラメーター名
	/// </summary>
	[Header("Animator内のBoolパラメーター")]
	public string id;
	private bool isOnOld ;
	private Toggle _toggle;

	public  Toggle toggle
	{
		// Looked up once and cached; GetComponent is called again only while the cache is null.
		get { _toggle = _toggle ?? GetComponent<Toggle>(); return _toggle; }
	}
	private Animator _animator;
	public Animator animator
	{
		get { _animator = _animator ?? GetComponent<Animator>(); return _animator; }
	}
	// Use this for initialization
	void Start () 
	{
		// Starting from the opposite of isOn forces the first Update to push the current value to
		// the Animator.
		isOnOld = !toggle.isOn;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// When id fails the HasValue check, isOnOld is left unchanged, so the push is tried again
		// every frame.
		if(isOnOld != toggle.isOn && id.HasValue())
		{
			animator.SetBool(id, toggle.isOn);
			isOnOld = toggle.isOn;
		}
	}

	public void OnEnable()
	{
		// Re-enabling forces another push, since the Animator may have lost the value while
		// disabled.
		isOnOld = !toggle.isOn;
	}
}
