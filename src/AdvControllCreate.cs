/*
 * Chooses the controller for the adventure scene at start-up. With no event ID to load, it adds
 * the shop controller and clears the corner button. Otherwise it adds the event controller and
 * sends corner taps to the adventure menu. It then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;


public class AdvControllCreate:MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        SoundMan.RequestBGM(0);
        SoundMan.RequestSE(0);

        if(Singleton<AdventureMan>.Ins.LoadAdvEventID == string.Empty)
        {
            gameObject.AddComponent<AdvShopController>();
            Singleton<MainSystem>.Ins.AddSceneHistory("Shop");
            Singleton<CornerButton>.Ins.ClearAction();
        }else{
            gameObject.AddComponent<AdvEventController>();
            Singleton<MainSystem>.Ins.AddSceneHistory("Event");
            Singleton<CornerButton>.Ins.SetAction(null,Singleton<AdventureSystem>.Ins.OnTapMenu);
        }
        Object.Destroy(this);
	}
}
