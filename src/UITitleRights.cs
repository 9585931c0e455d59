/*
 * Empty component; UITitleOption finds it under Rights and toggles its object.
 */
using UnityEngine;

public class UITitleRights : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
