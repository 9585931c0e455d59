/*
 * Plays the sound effect whose ID is set on this component whenever the object receives a pointer
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickSE : MonoBehaviour, IPointerClickHandler
{
	public SoundDefine.SEList ID;


	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		OnClick();
	}

	void Start()
	{
	}

	void OnClick()
	{
		SoundMan.RequestSE((int)ID);
	}
}
