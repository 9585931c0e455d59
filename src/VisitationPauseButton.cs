/*
 * Connects this button to the pause singleton, and lets callers show or hide every Image under it,
 * including images on inactive children.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VisitationPauseButton : MonoBehaviour
{
    private Image[] Images = null;

    [Header("ボタン")]
    public Button Button;

    [Header("ポーズメニュー画面のプレハブ（仮対応）")]
    public GameObject PauseMenuPrefab;

	// Use this for initialization
	void Start ()
    {
        // Falls back to a Button on the same object when none was assigned in the Inspector.
        if (Button == null)
        {
            Button = GetComponent<Button>();
        }

        if(Button != null)
        {
            Button.onClick.AddListener(OnTapPauseButton);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void setDisp(bool value)
    {
        // The images are collected once, on the first call, inactive ones included. Images added
        // later are not affected.
        if (Images == null)
        {
            Images = GetComponentsInChildren<Image>(true);
        }

        if (Images == null)
        {
            return;
        }

        for (int i = 0; i < Images.Length; ++i)
        {
            Images[i].enabled = value;
        }
    }


    void OnTapPauseButton()
    {
        Debug.Log("[Button]OnTapPauseButton".Orange());
        Singleton<VisitationPauseControll>.Ins.Pause();
    }
}
