/*
 * Counts time frame by frame: each Update call adds Time.deltaTime to ElapsedTime, sets TimeRate
 * to elapsed over LimitTime and raises the time-up flag once that rate reaches 1. In loop mode the
 * timer clears itself on reaching the limit, so Update reports true once per cycle. Otherwise it
 * keeps counting, TimeRate passes 1 and LeftTime goes negative. ResetTime, SetTimeUp and
 * SetTimeRate overwrite the same three values directly.
 */
using UnityEngine;

[System.Serializable]
public class GameTimer 
{
    bool _IsTimeUp = false;									//時間切れフラグ

    bool _IsLoop = false;

    public GameTimer( float limitTime, bool isLoop = false )
    {
        this.LimitTime = limitTime;
        this._IsLoop = isLoop;
    }
    //--------------------------------------------------------------------------------
    ///<sammary>プロパティ</sammary>
    //--------------------------------------------------------------------------------
    /// <summary>
    /// 経過時間を取得する
    /// </summary>
    public float ElapsedTime { get; private set; }

    /// <summary>
    /// 残時間を取得する
    /// </summary>
    public float LeftTime { get { return this.LimitTime - this.ElapsedTime; } }

    /// <summary>
    /// 制限時間を取得する or 設定する
    /// </summary>
    public float LimitTime { get; set; }

	/// <summary>
	/// 時間割合を取得する
	/// 0 ～ 1まで取れる。それ以上の値が取れる場合もあるので、クランプを取りたい場合はClampTimeRateを使う
	/// </summary>
	public float TimeRate { get; private set; } 

    /// <summary>
    /// クランプされた時間割合を取得する
    /// </summary>
    public float ClampTimeRate { get { return Mathf.Min( this.TimeRate, 1.0f ); } }
   
    //--------------------------------------------------------------------------------
    ///<sammary>メソッド</sammary>.
    //--------------------------------------------------------------------------------
    /// <summary>
    /// ゲームタイマーを設定する
    /// </summary>
    /// <returns>リミットを超えたらtrue</returns>
    public bool Update( float timeScale = 1.0f ) 
	{
        // A zero or negative limit counts as expired at once and leaves every value untouched,
        // which also keeps the division below from dividing by zero.
        if( this.LimitTime <= 0 )
        {
            return true;
        }

        this.ElapsedTime += Time.deltaTime;
        this.TimeRate = this.ElapsedTime / this.LimitTime;

        // ミリ秒単位のエラーが出を考慮
        this._IsTimeUp = 1f <= this.TimeRate ? true : false;

        // ループする場合、時間到達時にタイムリセットする
        if( this._IsLoop && IsTimeUp() )
        {
            // This also clears the flag, so IsTimeUp reads false after this true return. Overshoot
            // past the limit is dropped: with limit 1 and elapsed 1.02, the timer restarts at 0.
            ResetTime();
            return true;
        }

        // リミットしたか
        return _IsTimeUp;
    }

    /// <summary>
    /// 時間切れかを取得する
    /// </summary>
    public bool IsTimeUp() 
	{
        return this._IsTimeUp;
	}

    /// <summary>
    /// 時間を初期化する
    /// </summary>
    public void ResetTime() 
	{
		this.ElapsedTime = 0;
        this.TimeRate = 0;
        this._IsTimeUp = false;
	}

    public void ResetTime( float limitTime )
    {
        this.LimitTime = limitTime;
        this.ResetTime();
    }

    public void SetTimeUp()
    {
        this.ElapsedTime = this.LimitTime;
        this.TimeRate = 1.0f;
        this._IsTimeUp = true;
    }

    public void SetTimeRate( float rate )
    {
        // The rate is not clamped: limit 4 and rate 0.5 give elapsed 2, and rate 1.5 gives 6 with
        // the flag set.
        this.ElapsedTime = this.LimitTime * rate;
        this.TimeRate = rate;
        this._IsTimeUp = 1f <= this.TimeRate ? true : false;
    }
}
