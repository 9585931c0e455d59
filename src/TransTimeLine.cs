using UnityEngine;

/// <summary>
/// 各画面それぞれに設定されているtimelineの高さをメッセージ枠のサイズに渡す処理。
/// </summary>
public class TransTimeLine : MonoBehaviour
{
	void Start()
	{}
	
	// Update is called once per frame
	void Update()
	{
		// Looked up every frame, so the size follows changes to the message area; requires
		// MSGUI/MSGArea under the parent.
		RectTransform msgArea  		= transform.parent.FindChild("MSGUI/MSGArea").GetComponent<RectTransform>();
		RectTransform timeLine      = GetComponent<RectTransform>();

		// The size is TimeLineH minus the message area size, e.g. (0,900) minus (0,300) gives
		// (0,600).
		timeLine.sizeDelta  = TimeLineH - msgArea.sizeDelta;
	}

	public Vector2 TimeLineH;

}
