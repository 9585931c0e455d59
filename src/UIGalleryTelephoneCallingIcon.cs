/*
 * Shows the call status on a single object: each method sets the label text and plays the matching
 * Animator state on layer 0, and Incoming and Calling share the "Calling" animation.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIGalleryTelephoneCallingIcon : MonoBehaviour
{
    private Text     _text     = null;
    private Animator _animator = null;

    void Awake()
    {
        this._text     = this.GetComponent<Text>();
        this._animator = this.GetComponent<Animator>();
    }


    public void Incoming()
    {
        this._text.text = "着信中";
        this._animator.Play("Calling", 0);
    }
    public void Calling()
    {
        this._text.text = "呼び出し中";
        this._animator.Play("Calling", 0);
    }
    public void Talking()
    {
        this._text.text = "通話中";
        this._animator.Play("Talking", 0);
    }
}
