using UnityEngine;


/// <summary>
/// Applies one colour from ImageColor to the attached Image once, at Start; CIndex must be a valid
/// index.
/// </summary>
public class ChangeColors : MonoBehaviour
{
	public Color[] ImageColor;
	public int CIndex = 0;
	// Use this for initialization
	void Start()
	{
		GetComponent<UnityEngine.UI.Image>().color = new Color(ImageColor[CIndex].r, ImageColor[CIndex].g, ImageColor[CIndex].b, ImageColor[CIndex].a);
	}

	// Update is called once per frame
	void Update()
	{

	}
}
