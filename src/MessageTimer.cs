/*
 * Singleton timer that schedules an incoming message some seconds ahead in wall-clock time.
 * SetCount turns the delay into IncomingScheduledTime and activates the timer, and each Update
 * sets IsCountOK once that time arrives. The flag then stays true until SetCount or TimerReset.
 * MessageSendOK accepts the message only after that point and records the reply type, and
 * IsWriting combines these flags with IsMobileMotion.
 */
using UnityEngine;
using System;

public class MessageTimer : Singleton<MessageTimer>
{

	bool _IsMobileMotion;

	public bool IsCountOK { get; private set; }
	public bool IsSendOK { get; private set; }
	public bool IsActive { get; private set; }

	public string ReplyType {get; private set;}

	// メッセージが送られた時間
	public DateTime IncomingScheduledTime { get; private set; }
	public float TimeOffset { get; private set; }

	// Use this for initialization
	void Start()
	{
		
	}


	void Update()
	{
		// 非稼働なら、だめ
		if (!IsActive)
		{
			IsCountOK = false;
			return;
		}

		// カウント可能なら、
		if (IsIncoming())
		{
			IsCountOK = true;
		}
	}

	/// <summary>
	/// Once IsCountOK is set this stays true. If the schedule lies more than TimeOffset ahead, it
	/// is moved back to now plus TimeOffset; for example, with a 30 second offset, a time 50
	/// seconds ahead resets to 30.
	/// </summary>
	bool IsIncoming()
	{
		if (IsCountOK)
		{
			return true;
		}

		float time = GetRelativeTime();
		if (time >= 0f)
		{
			// 設定時間経った
			return true;
		}

		if (time < -TimeOffset)
		{
			// 時間になったのに、アプリが落ちていた場合
			IncomingScheduledTime = GetIncomingTime(TimeOffset);
		}

		return false;
	}

	/// <summary>
	/// カウント開始
	/// </summary>
	public void SetCount(float time)
	{
		// ここで倍速具合を補正する
		float timeScale = Time.timeScale;
		if (timeScale == 0f)
		{
			timeScale = 1f;
		}
		// Divides by the game speed, so 10 seconds at timeScale 2 becomes 5; a zero timeScale is
		// treated as 1 to avoid dividing by zero.
		time /= timeScale;

		IncomingScheduledTime = GetIncomingTime(time);
		TimeOffset = time;

		IsActive = true;
		IsCountOK = false;
		IsSendOK = false;
	}

	private DateTime GetIncomingTime(float time)
	{
		DateTime now = DateTime.Now;
		now = now.AddSeconds(time);

		return now;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void TimerReset()
	{
		IsActive = false;
		IsCountOK = false;
		IsSendOK = false;

		IncomingScheduledTime = default(DateTime);
		TimeOffset = 0.0f;
	}

	/// <summary>
	/// メッセージを送って良し。
	/// ここのタイマーは非アクティブにするのではなく完了するのを待つ
	/// </summary>
	public void MessageSendOK()
	{
		// Before the count is reached this only clears IsSendOK, and the reply type stays
		// unchanged.
		if (!IsCountOK)
		{
			IsSendOK = false;
			return;
		}

		IsSendOK = true;
		SetReplyType();
	}

	public void SetReplyType()
	{
		ReplyType = Singleton<MonitoringSystem>.Ins.GetCurrentReplyType();
	}

	public bool IsMobileMotion
	{
		set
		{
			_IsMobileMotion = value;
		}
		get
		{
			return _IsMobileMotion;
		}
	}

	/// <summary>
	/// メッセージ書き込み中かどうか？
	/// </summary>
	public bool IsWriting(bool isSecondMessage)
	{
		// 受け入れ態勢出来てないなら、いいです。
		if (!isSecondMessage && !IsCountOK)
		{
			return false;
		}

		// 書き込みに移行してないなら、いいです。
		if (!IsMobileMotion)
		{
			return false;
		}

		// 受理したなら、もう書き込んでません。
		if (IsSendOK)
		{
			return false;
		}

		return true;
	}

    /// <summary>
    /// メッセージを答えなくてもすすめる
    /// </summary>
    public void SkipMessage()
    {
        // 非稼働なら、だめ
        if (!IsActive)
        {
            // Otherwise the schedule moves to now, so the next Update sees a non-negative relative
            // time and sets IsCountOK.
            return;
        }

        // 受信しているはずの時間を過去にしてしまう。
        // 加えてこの設定はCountにて行う。(Timerのいくつかの処理はCountが優先される)
        IncomingScheduledTime = DateTime.Now;
    }

	/// <summary>
	///　現在時刻相対時間を取得する(int型時計より高精度)
	/// </summary>
	public float GetRelativeTime()
	{
		// 非稼働なら、とりあえず0で
		if (!IsActive)
		{
			return 0f;
		}

		DateTime now = DateTime.Now;
		// Negative before the scheduled time and positive after it; inactive timers report 0.
		return (float)(now - IncomingScheduledTime).TotalSeconds;
	}

}
