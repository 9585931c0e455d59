/*
 * Saves the assigned RenderTexture as a PNG file under Application.dataPath/Capture. In continuous
 * mode a save happens every frame the key is held; otherwise a save happens once per press.
 * CaptureOnButton triggers a save directly.
 */
using UnityEngine;
using System;
using System.IO;

public class RenderTextureCapture : MonoBehaviour {

	/// <summary>
	/// レンダーテクスチャ
	/// </summary>
	[Header ("保存したいRenderTexture")] public RenderTexture RenderTextureRef;

	/// <summary>
	/// 連写モード
	/// </summary> 
	[Header ("連写モード")] public bool isContinuous;

	[Button("CaptureOnButton")]
	public int _CaptureButton;

	/// <summary>
	/// 撮影キー
	/// </summary>
	[Header ("撮影キー")] public KeyCode pressbutton = KeyCode.C;

	void Start () {
		
	}

	void Update(){
		if(RenderTextureRef != null){
			if(isContinuous){
				if (Input.GetKey(pressbutton)) {
					savePng();
				}
			}
			else{
				if (Input.GetKeyDown(pressbutton)) {
					savePng();
				}
			}
		}
	}

	public void CaptureOnButton()
    {
		if (RenderTextureRef == null)
			return;
		savePng();
    }

	private void savePng() {
		// RGB24 has no alpha channel, so any transparency in the render texture is lost from the
		// PNG.
		Texture2D tex = new Texture2D(RenderTextureRef.width, RenderTextureRef.height, TextureFormat.RGB24, false);
		RenderTexture.active = RenderTextureRef;
		tex.ReadPixels(new Rect(0, 0, RenderTextureRef.width, RenderTextureRef.height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		DestroyImmediate(tex);
		// hh is the 12-hour clock, so morning and afternoon captures share hour digits. fffff adds
		// five sub-second digits after the seconds.
		var timekey = DateTime.Now.ToString("MMdd_hhmm_ssfffff");
		Debug.Log("timekey = " + timekey);
		// CreateDirectory does nothing when the folder already exists.
		Directory.CreateDirectory(Application.dataPath + "/Capture");
		File.WriteAllBytes(Application.dataPath + "/Capture/SavedScreen_" + timekey + ".png", bytes);
	}
}
