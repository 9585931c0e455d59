/*
 * Places a talk button over this object on the Canvas when it starts, and lets the button be
 * pressed only while the chosen camera is the one drawing this object.
 */
using UnityEngine;
using AB;

public class TestTargetUI : MonoBehaviour {

	public Vector2 pos;
	public float adjust;
	public Camera renderCamera;

	Vector3 screenPos;
	GameObject talkBtn;

	// Use this for initialization
	void Start ()
	{
		// The offset is divided by this distance, so the same pos moves the button less when the
		// object is farther away; for example, pos.x 50, adjust 2 and distance 10 add 10 pixels to
		// x.
		float distance = Vector3.Distance(renderCamera.transform.position, transform.position);

		screenPos = renderCamera.WorldToScreenPoint(transform.position);
		screenPos.x += pos.x / distance * adjust;
		screenPos.y += pos.y / distance * adjust;
		screenPos.z = 0f;

		GameObject targetUIOjb = GameObject.Find ("Canvas");
		talkBtn = (GameObject)Instantiate (AssetBundleManager.LoadAsset("Prefabs/UI/talkBtnCtrl"), screenPos, Quaternion.identity);

		// Passing true keeps the screen-space position computed above when the button moves under
		// the Canvas.
		talkBtn.transform.SetParent(targetUIOjb.transform, true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
     
    void OnWillRenderObject()
    {
		if(Camera.current == renderCamera)
		{
			// Unity calls this once for each camera that is about to render the object.
			talkBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
			Debug.Log("screenPos:" + screenPos + "talkBtn" + talkBtn.transform.position + Camera.current);
		}
		else
		{
			talkBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
			Debug.Log(Camera.current.name);
		}
    }
}
