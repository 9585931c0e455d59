/*
 * Empty component; UITitleOption finds it under UserPolicy and toggles its object.
 */
using UnityEngine;

public class UITitleUserPolicy : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
