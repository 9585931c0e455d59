/*
 * Fades the attached image from blue to pink over half a second whenever SetEffect is called,
 * shaping the blend with the animation curve. Both colours share the same green, blue and alpha,
 * so only red changes during the fade.
 */
using UnityEngine;
using UnityEngine.UI;

//背景の色を変える
public class UIDreamGamePinkPanel : MonoBehaviour
{
	private Image _image = null;

	private static readonly Color COLOR_PINK = new Color(204f / 255f, 54f / 255f, 149f / 255f, 70f / 255f);
	private static readonly Color COLOR_BLUE = new Color(40f / 255f, 54f / 255f, 149f / 255f, 70f / 255f);

	//フェード用アニメカーブ
	[SerializeField] private AnimationCurve _animCurve = new AnimationCurve();
	
	//補間時間計算用タイマー
	private GameTimer _timer = new GameTimer(0.5f, false);

	private void Awake()
	{
		_image = GetComponent<Image>();
		// The timer starts expired, so no fade runs until SetEffect is called.
		_timer.SetTimeUp();
	}

	private void Update()
	{
		// After the timer expires the colour stays at the last blended value.
		if (!_timer.IsTimeUp())
		{
			//加算値算出
			var num = _animCurve.Evaluate(_timer.ClampTimeRate);
			//色を変更
			_image.color = Color.Lerp(COLOR_BLUE, COLOR_PINK, num);
		}

		_timer.Update();
	}

	//****パブリック*********

	public void SetEffect()
	{
		_timer.ResetTime();
	}
}
