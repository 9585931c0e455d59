/*
 * Receives animation events for an equipment model and passes each constNo, on or off, to the
 * nearest MonitorPlayerController above it; when isDummy is set, it passes nothing on.
 */
using UnityEngine;

public class EquipEventReceiver : MonoBehaviour
{

	public bool isDummy;

	private MonitorPlayerController _mplc;
	public MonitorPlayerController mplc
	{
		get { return _mplc ?? (_mplc = GetComponentInParent<MonitorPlayerController>()); }
	}


	public void OnPlay(int constNo)
	{
		if(isDummy)
			return;

		Debug.Log("OnPlay " + constNo);
		if(mplc != null)
		mplc.SetOnConstItemByAnimation(constNo);
	}

	public void OnEnd(int constNo)
	{
		if(isDummy)
			return;

		Debug.Log("OnEnd " + constNo);
		if(mplc != null)
		mplc.SetOffConstItemByAnimation(constNo);
	}

}
