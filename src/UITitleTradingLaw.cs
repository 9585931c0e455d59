/*
 * Empty component; UITitleOption finds it under Tokutei and toggles its object.
 */
using UnityEngine;

public class UITitleTradingLaw : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
