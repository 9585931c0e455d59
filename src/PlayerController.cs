/*
 * Manages the player character's body and facial animation, eye animations and visibility. A
 * request replaces the pending motion and drops the queue; Update plays a pending motion, or, once
 * the playing body or face state has run to its end, pops the next queued motion. The crossfade
 * length depends on whether the motion came from a request, the queue or the very first play. The
 * object survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  プレイヤーキャラのモーション管理を担当
/// </summary>
public class PlayerController : MonoBehaviour
{
	public class TextureBlend
	{
		public string Base;
		public string Sub;
		public float[] Value = new float[11];
	}

	[System.Serializable]
	public class MotionData
	{
		public string Body = string.Empty;
		public string Facial = string.Empty;

		/// <summary>
		/// A percentage: PlayMotion multiplies it by 0.01, so 10 becomes 0.1.
		/// </summary>
		public float BodyHokan = 0.0f;

		public MotionData()
		{
		}

		public MotionData (string body, string facial, float bodyhokan)
		{
			Body = body;
			Facial = facial;

			// -1 marks "use the default", so RequestAnimation("walk") stores 10, which PlayMotion
			// later turns into 0.1.
			BodyHokan = bodyhokan == -1f ? DefalutBodyHokanPercent : bodyhokan;
		}

		/// <summary>
		/// Requests and queue entries are copied through this constructor so they do not share an
		/// instance with the caller's data.
		/// </summary>
		public MotionData(MotionData previousMotionData)
		{
			Body = previousMotionData.Body;
			Facial = previousMotionData.Facial;

			BodyHokan = previousMotionData.BodyHokan;
		}

		public bool IsExistData()
		{
			return Body.HasValue() || Facial.HasValue();
		}

		/// <summary>
		/// BodyHokan is left unchanged; Update only looks at Body and Facial to find a pending
		/// request.
		/// </summary>
		public void Clear()
		{
			Body = string.Empty;
			Facial = string.Empty;
		}

		public bool IsEqualData(MotionData data)
		{
			// BodyHokan is not compared, so two motions that differ only in blend length count as
			// equal.
			return Body == data.Body && Facial == data.Facial;
		}

		/// <summary>
		/// ループモーションならtrue
		/// ループモーションがキューに溜まりPopedされるとキューが空になり、スロット0がアイドルモーションに戻ったりして
		/// 複数回流れるはずのモーションがキャンセルされる現象の対処に利用
		/// </summary>
		/// <returns></returns>
		public bool IsLoopMotionData()
		{
			//スロット0のモーション渡される_Idleも他と同様ループモーション判定
			//_Rest1がループ扱いになる
			if (this.Body.HasValue() && false == this.Body.EndsWith("_s"))
			{
				return false;
			}
			if (this.Facial.HasValue() && false == this.Facial.EndsWith("_s"))
			{
				return false;
			}

			// This is reached when every part that is set ends with "_s", and also when both are
			// empty; Body "run_s" with Facial empty gives true, while Body "run" gives false.
			return true;
		}
	}

	public CostumeChange Costume { get; private set; }
	public AnimatorGroup AnimGroup
	{
		// The AnimatorGroup is looked up on first access and cached after that.
		get { _AnimGroup = (null == _AnimGroup) ? this.GetComponent<AnimatorGroup>() : _AnimGroup; return _AnimGroup; }
	}
	private AnimatorGroup _AnimGroup;

	/// <summary>
	/// 非表示にする前に有効だったレンダラー
	/// </summary>
	private List<Renderer> modelrenderer = new List<Renderer>();

	/// <summary>
	/// 目Animator
	/// </summary>
	private Animator _EyeL;

	/// <summary>
	/// 目Animator
	/// </summary>
	private Animator _EyeR;
	/// <summary>
	/// 目Animator L
	/// </summary>
	public Animator EyeL
	{
		get
		{
			if (null == _EyeL)
			{
				// The hm101 path is tried first and the hm102 path second; if neither is found,
				// _EyeL stays null and the search repeats on the next access.
				var target = transform.FindChild("hm101/he0300/meL");
				if (null != target)
				{
					_EyeL = target.GetComponent<Animator>();
				}
			}			
			if (null == _EyeL)
			{
				var target = transform.FindChild("hm102/he0300/meL");
				if (null != target)
				{
					_EyeL = target.GetComponent<Animator>();
				}
			}
			return _EyeL;
		}
	}
	/// <summary>
	/// 目Animator R
	/// </summary>
	public Animator EyeR
	{
		get
		{
			// The same two-path lookup as EyeL, for the right eye.
			if (null == _EyeR)
			{
				var target = transform.FindChild("hm101/he0300/meR");
				if (null != target)
				{
					_EyeR = target.GetComponent<Animator>();
				}
			}
			if (null == _EyeR)
			{
				var target = transform.FindChild("hm102/he0300/meR");
				if (null != target)
				{
					_EyeR = target.GetComponent<Animator>();
				}
			}
			return _EyeR;
		}
	}

	/// <summary>
	/// 目モーション　現在再生中のモーション番号、セットされていなければ空
	/// </summary>
	private string EyeAnimNo = string.Empty;

	/// <summary>
	/// 再生待ちモーションキュー
	/// </summary>
	private List<MotionData> _QueueMotion = new List<MotionData>();

	/// <summary>
	/// 再生リクエスト中のモーション
	/// </summary>
	private MotionData _ReqMotion = new MotionData();

	/// <summary>
	/// 再生中のモーション
	/// </summary>
	public MotionData _PlayingMotion = new MotionData();

	void Awake()
	{
		// DontDestroyOnLoad keeps the character alive across scene loads, so the queued and
		// playing motion state carries over.
		DontDestroyOnLoad(gameObject);

		Costume = GetComponent<CostumeChange>();
	}

	void Update()
	{
		if ( null == AnimGroup )
		{
			return;
		}

		// A pending request is played and the method returns, so the end-of-motion check waits
		// until the next frame.
		if( _ReqMotion.IsExistData() )
		{
			PlayMotion();
			return;
		}

		IsMotionEnd = IsPlayingMotionEnd();

		if( IsMotionEnd )
		{
			// A queued motion starts only after the current one has ended, so the queue plays in
			// order, one motion per end.
			PlayQueueMotion();
		}
	}

	public bool isBodyFirstPlay = false;
	public bool IsMotionEnd = false;

	/// <summary>
	/// Set by PlayQueueMotion and cleared by the next PlayMotion, so the normal blend values apply
	/// to exactly one motion.
	/// </summary>
	[System.NonSerialized]
	public bool IsNoSkipMotion;
	/// <summary>
	/// Stays false until the first PlayMotion, which then blends with zero so the character snaps
	/// into its first pose.
	/// </summary>
	private bool _FirstMotionSet;
	/// <summary>
	/// A one-shot switch: the next body motion plays without a blend, and the flag is then reset.
	/// </summary>
	public bool NonCrossFadeBody;

	/// <summary>
	/// 現在再生中のモーションが終了しているか
	/// </summary>
	/// <returns></returns>
	private bool IsPlayingMotionEnd()
	{
		// Body
		var stateBody = AnimGroup.BodyAnimator.GetCurrentAnimatorStateInfo(0);
		// The hash is matched against the full state path on layer 0, so this counts only while
		// the animator is actually in the requested body state; normalizedTime of 1 or more means
		// one full run has finished.
		int nameHashBody = Animator.StringToHash("Body." + _PlayingMotion.Body);
		// NOTE : _s がついているモーションはnormalizedtimeが常に０に戻り続けてしまう。
		// _sのモーションが再生モーションと知られた時はIsMotionEndさせないようにする
		if( false == _PlayingMotion.Body.EndsWith("_s") && stateBody.fullPathHash == nameHashBody && stateBody.normalizedTime >= 1)
		{
			return true;
		}
		// Facial
		var stateFace = AnimGroup.FaceAnimator.GetCurrentAnimatorStateInfo(2);
		int nameHashFace = Animator.StringToHash("Face." + _PlayingMotion.Facial);
		// The face is checked on layer 2 under the "Face." prefix, and either part finishing ends
		// the whole motion.
		if( false == _PlayingMotion.Facial.EndsWith("_s") && stateFace.fullPathHash == nameHashFace && stateFace.normalizedTime >= 1)
		{
			return true;
		}

		return false;
	}

	private static readonly float NormalBodyHokanPercent = 2f;
	private static readonly float NormalFacialHokanPercent = 5f;
	/// <summary>
	/// モーション補完時間 
	/// </summary>
	private static readonly float DefalutBodyHokanPercent = 10f;

	private static readonly float SkipFacialHokanPercent = 5f;

	/// <summary>
	/// モーションを再生する
	/// </summary>
	private void PlayMotion()
	{
		// For example, a direct request with the default 10 gives a body blend of 0.1 and a facial
		// blend of 0.05; a queued motion gives 0.02 and 0.05; the very first play gives 0 for
		// both.
		float bodyHokan = _ReqMotion.BodyHokan * 0.01f;
		float facialHokan = SkipFacialHokanPercent * 0.01f;

		if(IsNoSkipMotion)
		{
			bodyHokan = NormalBodyHokanPercent * 0.01f;
			facialHokan = NormalFacialHokanPercent * 0.01f;
		}
		if(_FirstMotionSet == false)
		{
			_FirstMotionSet = true;
			bodyHokan = facialHokan = 0f;
		}

		// Reset here so a direct request made after a queued motion goes back to the request
		// values.
		IsNoSkipMotion = false;
		IsMotionEnd = false;

		if(_ReqMotion.Body.HasValue())
		{
			if(NonCrossFadeBody)
			{
				AnimGroup.Play(_ReqMotion.Body, 0, 0f);
				NonCrossFadeBody = false;
			}
			else
			{
				// 初回
				if(isBodyFirstPlay)
				{
					// The first-play path passes an extra 0 to CrossFade and then clears
					// isBodyFirstPlay, so it applies to only one body motion.
					AnimGroup.CrossFade(_ReqMotion.Body, bodyHokan, 0, 0);
					isBodyFirstPlay = false;
				}
				else
				{
				AnimGroup.CrossFade(_ReqMotion.Body, bodyHokan, 0);
				}
			}
			_PlayingMotion.Body = _ReqMotion.Body;
		}
		if(_ReqMotion.Facial.HasValue())
		{
			// Facial motions always crossfade on layer 2, starting from time 0.
			AnimGroup.CrossFade(_ReqMotion.Facial, facialHokan, 2, 0f);
			_PlayingMotion.Facial = _ReqMotion.Facial;
		}

		// Clearing the request stops Update from playing it again on the next frame.
		_ReqMotion.Clear();
	}

	/// <summary>
	/// モーションを再生する
	/// </summary>
	public void RequestAnimation(string body, string facial = "", float hokan = -1f)
	{
		SetRequestAnimation(new MotionData(body, facial, hokan));
		// A direct request discards every queued motion, so it takes over at once.
		_QueueMotion.Clear();
	}

	/// <summary>
	/// モーションを再生する
	/// </summary>
	public void RequestAnimation(MotionData data)
	{
		SetRequestAnimation(new MotionData(data));
		_QueueMotion.Clear();
	}

	public void QueueAnimation(string body, string facial, float hokan = -1f)
	{
		// Queued motions wait for the current motion to end and are then played with the normal
		// blend values.
		_QueueMotion.Add(new MotionData(body, facial, hokan));
	}

	public void QueueAnimation(MotionData data)
	{
		_QueueMotion.Add(new MotionData(data));
	}

	private void SetRequestAnimation(MotionData data)
	{
		IsMotionEnd = false;
		_ReqMotion = data;
	}

	private void PlayQueueMotion(bool motionend = true)
	{
		if(_QueueMotion.isEmpty())
		{
			return;
		}

		IsNoSkipMotion = motionend;
		// The first queued entry becomes the pending request; motionend, true when called from
		// Update, picks the normal blend values.
		SetRequestAnimation(_QueueMotion.pop_front());
	}

	/// <summary>
	/// 表示非表示フラグを管理する
	/// </summary>
	/// <param name="p"></param>
	internal void SetDraw(bool p)
	{
		// Showing re-enables only the renderers recorded by the last hide; with nothing recorded,
		// nothing changes.
		if(p)
		{
			if(modelrenderer.isEmpty())
			{
				return;
			}
			foreach (var r in modelrenderer)
			{
				r.enabled = true;
			}
		}
		else
		{
			// Hiding records only the renderers enabled at that moment, including those on
			// inactive children, so a second hide records nothing and a later show restores
			// nothing.
			modelrenderer = new List<Renderer>();
			foreach (var r in GetComponentsInChildren<Renderer>(true))
			{
				if(r.enabled)
				{
					modelrenderer.Add(r);
				}
				r.enabled = false;
			}
		}
	}

	/// <summary>
	/// 目モーション番号をセットする
	/// </summary>
	/// <param name="id">目モーション番号</param>
	public void SetEyeAnimation(string id)
	{
		// Repeating the current id does nothing, so calling this every frame does not restart the
		// eye animation.
		if(EyeAnimNo == id)
		{
			return;
		}

		if(EyeL != null)
		{
			// The state name is built from the id, so "02" plays "meL_eye02" on layer 0.
			EyeL.Play("meL_eye"+id, 0);
		}
		if(EyeR != null)
		{
			EyeR.Play("meR_eye"+id, 0);
		}
		// The id is recorded even when neither eye Animator was found.
		EyeAnimNo = id;
	}
}
