/*
 * Drives one floating background sprite. It rises at a randomized speed and wraps from the top
 * back to the bottom. Each time it is placed it gets a random x offset and a further random turn.
 * Unless fixed, it starts at a random alpha, and it can fade out and then respawn at full alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISabotOsBgParticle : UIMonoBehaviour
{

	// アルファをランダムで行わない
	[Header("アルファをランダムにしない")]
	[SerializeField] private bool _alphaFix;

	// アルファの徐々に変化
	[Header("アルファのアニメーションをする")]
	[SerializeField] private bool _alphaAnimation;


	//　左右への拡散範囲(-_dispertion～_dispertionの中からランダムで決定する)
	[Header("左右への拡散範囲(-dispersion～dispersion)")]
	[SerializeField] private float _dispersion = 80;

	// 上への移動速度
	[Header("上への移動速度")]
	[SerializeField] private float _velocity = 1.0f;

	//上への移動速度の可変
	[Header("移動速度の可変値")]
	[SerializeField] private float _velocityRange = 1.0f;

	// 変化するアルファ最小
	[Header("アルファの最小値")]
	[SerializeField] private float _alphaMin = 0.05f;

	// 変化するアルファ最大
	[Header("アルファの最大値")]
	[SerializeField] private float _alphaMax = 1.0f;

	// 徐々にアルファ変化させる時に使用する一時的な変数
	private Color _colorVelocity = new Color(0f, 0f, 0f, -0.15f);

	/// <summary>
	/// This is half the canvas reference height plus 100. For example, a reference height of 1080
	/// gives 640, so particles move between -640 and 640.
	/// </summary>
	private float _parentHeight;
	private Image _image;

	// 親のパス
	[Header("親のパス")]
	[SerializeField]
	private string _parentPath = "/MainMenu";

	void Start()
	{
		// An object at _parentPath with a CanvasScaler must exist; its reference height sets the
		// wrap limits.
		CanvasScaler parent = GameObject.Find(_parentPath).GetComponent<CanvasScaler>();

		_image = GetComponent<Image>();

		// 親キャンパスの高さ＋スプライトの縦を保有
		_parentHeight = (parent.referenceResolution.y/2) + 100;

		// スピードをかける
		_velocity  += Random.Range(-_velocityRange, _velocityRange);
	
		// Y軸をランダムにいじる
		setPosition(Random.Range(-(_parentHeight), _parentHeight));

		if(_alphaFix != true)
		{
			// カラー設定
			setColor();
		}
	}


	/// <summary>
	/// With alpha animation on, alpha drops by 0.15 per second. Once the next step would fall below
	/// 0.05, the particle jumps to alpha 1 at a new random height.
	/// </summary>
	void Update()
	{

		// 位置をずらしていく
		gameObject.transform.localPosition +=  (Vector3.up * _velocity) * Time.deltaTime;

		// 画面から消えた場合
		if(gameObject.transform.localPosition.y > _parentHeight)
		{
			// 一番下(下limitの位置)設定
			setPosition(-_parentHeight);
		}

		// アルファの更新がオンの時
		if(_alphaAnimation == true)
		{
			// カラーの更新
			UpdateColor();
		}
	}

	// ポジションずらす
	void setPosition(float y)
	{
		
		// X軸をランダム
		float x = Random.Range(-_dispersion, _dispersion);

		// 高さを調整して移動
		gameObject.transform.localPosition = new Vector3(x, y, 0);

		// ランダム回転
		gameObject.transform.Rotate(new Vector3(0,0,Random.Range(0,360)));
	}

	// 色設定。alpha -1を入れたらランダムアルファ
	void setColor(float alpha = -1)
	{
		// アルファを0にする
		_image.color *= new Color(1,1,1,0);
		// Alpha was zeroed above, so adding sets it. Any negative argument picks a random alpha
		// between _alphaMin and _alphaMax.
		if(alpha < 0)
		{
			// 最小値～最大値でランダムでアルファ決定
			_image.color += new Color(0,0,0,Random.Range(_alphaMin,_alphaMax));
		}
		else
		{
			_image.color += new Color(0,0,0,alpha);
		}
	}

	// 色更新
	void UpdateColor()
	{

		// 0.05より小さい時
		if(_image.color.a + _colorVelocity.a < 0.05f)
		{
			// 再度アルファと位置をランダムで設定
			setColor(1); //一旦アルファ増やしておく

			// 位置をランダムで設定
			setPosition(Random.Range(-(_parentHeight), _parentHeight));

		}
		else
		{

			// 減らす分ずつ徐々に消す
			_image.color += _colorVelocity * Time.deltaTime;
		}
	}
}
