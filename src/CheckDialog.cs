/*
 * A timed dialog: Start caches the Animator and the "Text" and "Image" children and fills them
 * from Text and Icon, Update adds frame time until it passes Lifetime and then fires the open
 * trigger once, and OnTap destroys the object.
 */
using UnityEngine;

public class CheckDialog : MonoBehaviour {

	public string Text = "";
	public Sprite Icon;

	public float Lifetime;

	private Animator _animator;
	private UnityEngine.UI.Text _text;
	private UnityEngine.UI.Image _image;
	private float _cnt=0;

	private bool isTriggered = false;

	private string TriggerString = "OpenTrigger";

	void Start () 
	{
		_animator = GetComponent<Animator>();
		_text = transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();
		_image = transform.FindChild("Image").GetComponent<UnityEngine.UI.Image>();

		isTriggered = false;
		_cnt = 0;
		Init();
	}

	public void Init ()
	{
		_text.text = Text;
		// A null Icon keeps whatever sprite the child image already has.
		if(Icon!= null)
		{
			_image.sprite = Icon;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (!isTriggered)
		{
			_cnt += Time.deltaTime;
			if (_cnt > Lifetime)
			{
				_animator.SetTrigger(TriggerString);
				isTriggered = true;
			}
		}
	}

	public void OnTap ()
	{
		Destroy(this.gameObject);
	}
}
