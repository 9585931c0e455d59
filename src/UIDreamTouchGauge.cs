/*
 * Shows a gauge value as a row of child Animators, one per step. InitGauge fills the first Value
 * segments and empties the rest. SubGauge empties the top filled segment. SetAddBonusGaugeEffect
 * raises PlayBonusAnim and restarts a two-unit GameTimer. When auto-end is on, Update lowers the
 * flag once the timer is up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDreamTouchGauge : UIMonoBehaviour
{
    public int Value { get; private set; }
    private Animator[] _animatorArray;

    private GameTimer _timer = new GameTimer(2);

    private bool _isAutoEnd = false;
    [SerializeField]
    private bool _playBonusAnim = false;
    public bool PlayBonusAnim { get { return _playBonusAnim; } }

    private void Awake()
    {
        _animatorArray = GetComponentsInChildren<Animator>();
        Value = 0;
    }

    private void Update()
    {
        if (_playBonusAnim)
        {
            if (_isAutoEnd)
            {
                if (_timer.IsTimeUp())
                    _playBonusAnim = false;
                _timer.Update();
            }
        }
    }

    /// <summary>
    /// value = ハマリ具合(0～12?とかで使う)
    /// </summary>
    public void InitGauge(int value, bool isInit = false)
    {
        // A value above the segment count is ignored, and the gauge stays as it was.
        if (value > _animatorArray.Length)
            return;

        Value = value;
        for (int i = 0; i < _animatorArray.Length; i++)
        {
            // Segments 0 to Value - 1 are filled: a Value of 3 fills indices 0, 1 and 2.
            if (i <= Value - 1)
            {
                if (!isInit)
                {
                    _animatorArray[i].Play("DreamTouchIn");
                }
                else
                {
                    _animatorArray[i].Play("DreamTouchNormal");
                }
            }
            else
            {
                _animatorArray[i].Play("DreamTouchDown");
            }
        }

        _playBonusAnim = false;
        if (!isInit)
        {
            SoundMan.RequestSE(228);
        }
    }

    public void SubGauge()
    {
        // Empties the top filled segment; at 0 nothing plays and Value stays at 0.
        if(Value >= 1)
            _animatorArray[Value - 1].Play("DreamTouchDown");
        Value--;
        if (Value <= 0)
        {
            Value = 0;
        }
    }

    public void SetAddBonusGaugeEffect(bool isAutoEnd = true)
    {
        // Has no effect while the gauge is empty.
        if (Value >= 1)
        {
            _timer.ResetTime();
            _isAutoEnd = isAutoEnd;
            _playBonusAnim = true;
        }
    }

    public bool IsEndAddAnim()
    {
        return _timer.IsTimeUp();
    }
}
