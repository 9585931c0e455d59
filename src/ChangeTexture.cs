using UnityEngine;


/// <summary>
/// Shows the sprite at CIndex and swaps it whenever CIndex changes to a valid index.
/// </summary>
public class ChangeTexture : MonoBehaviour
{
	public Sprite[] ImageTex;
	public int CIndex = 0;
	/// <summary>
	/// -1 never equals a valid index, so the first valid CIndex always triggers a refresh.
	/// </summary>
	public int oldCIndex = -1;
	// Use this for initialization
	void Start()
	{
		GetComponent<UnityEngine.UI.Image>().sprite = ImageTex[CIndex];
	}

	// Update is called once per frame
	void Update()
	{
		if(0 <=  CIndex && CIndex < ImageTex.Length)
		{
			if (CIndex != oldCIndex)
			{
				this.oldCIndex = this.CIndex;
				// Reuses Start to assign the sprite.
				Start();
			}
		}
	}
}
