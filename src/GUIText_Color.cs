/*
 * Sets the attached GUIText's material color to labelColor once, in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class GUIText_Color : MonoBehaviour
{
    public Color labelColor;

	void Awake ()
    {
        this.GetComponent<GUIText>().material.color = this.labelColor;
	}

}
