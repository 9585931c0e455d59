/*
 * Drives the flow between four panel controllers on the same GameObject (menu, game, result and
 * tutorial) through a state machine ticked every frame. Each state opens its panel on entry, and
 * most close it on exit. The exits other than Menu to Game wait for a flag on the panel, start a
 * black fade-out, and set a fade flag. The state switches only on a later frame, once FadeManager
 * reports the fade is over. Start closes every panel, resets the shared DreamMan selections and
 * enters Menu.
 */
using UnityEngine;

public class DreamCtrl : UIMonoBehaviour
{
    [System.Serializable]
    class StateMachine : StateMachine<State> { }

    enum State
    {
        None,
        Menu,
        Game,
        Result,
        Tutorial,
    }

    DreamMenuCtrl _menuCtrl;
    DreamGameCtrl _gameCtrl;
    DreamResultCtrl _resultCtrl;
    DreamTutorialCtrl _tutorialCtrl;
    StateMachine _stateMachine = new StateMachine();
    bool _isMenuFade;
    bool _isGameFade;
    bool _isResultFade;
    bool _isTutorialFade;

    private void Awake()
    {
        _menuCtrl = GetComponent<DreamMenuCtrl>();
        _gameCtrl = GetComponent<DreamGameCtrl>();
        _resultCtrl = GetComponent<DreamResultCtrl>();
        _tutorialCtrl = GetComponent<DreamTutorialCtrl>();

        SetupStateNone();
        SetupStateMenu();
        SetupStateGame();
        SetupStateResult();
        SetupStateTutorial();

        _stateMachine.SetStateMachineName(this, string.Empty, true);
    }

    private void Start()
    {
        _menuCtrl.Close();
        _gameCtrl.Close();
        _resultCtrl.Close();
        _tutorialCtrl.Close();

        Singleton<DreamMan>.Ins.ReleaseEPStage();

        // Resets the current stage to the first table entry and the current accessory to the last
        // entry of AcceDataList.
        Singleton<DreamMan>.Ins.NowStageData = Singleton<DreamMan>.Ins.TableDataList[0];
        Singleton<DreamMan>.Ins.NowAcceData = Singleton<DreamMan>.Ins.AcceDataList[Singleton<DreamMan>.Ins.AcceDataList.Count - 1];

        _stateMachine.SetState(State.Menu, logging: true, systemLogging: true);
    }

    private void Update()
    {
        _stateMachine.UpdateState();
    }

    void SetupStateNone()
    {
        System.Action begin = () =>
        {
        };
        System.Action update = () =>
        {
        };
        System.Action end = () =>
        {
        };

        _stateMachine.Add(State.None, begin, update, end);
    }

    void SetupStateMenu()
    {
        // pre is the state being left. Entering from None at startup skips the fade-in, which runs
        // only when coming back from Result, Game or Tutorial.
        System.Action<State> begin = (pre) =>
        {
            _menuCtrl.Open();

            //リザルト・ゲーム・チュートリアル画面からきた時
            if (pre == State.Result || pre == State.Game || pre == State.Tutorial)
            {
                FadeManager.setBlackIn(1, false);
            }
            _isMenuFade = false;
        };
        System.Action update = () =>
        {
            // Menu to Game switches at once with no fade-out, unlike the tutorial route below.
            if (_menuCtrl.IsMenuEnd)
            {
                _stateMachine.SetState(State.Game, logging: true, systemLogging: true);
            }

            // This check sits before the one that starts the fade. The switch to Tutorial
            // therefore comes on a later frame, after that fade-out has ended.
            if (_isMenuFade && !FadeManager.IsFade)
            {
                _stateMachine.SetState(State.Tutorial, logging: true, systemLogging: true);
            }

            if (_menuCtrl.IsTutorialStart && !_isMenuFade)
            {
                FadeManager.setBlackOut(1, false);
                _isMenuFade = true;
            }
        };
        System.Action end = () =>
        {
            _menuCtrl.Close();
        };

        _stateMachine.Add(State.Menu, begin, update, end);
    }

    void SetupStateGame()
    {
        System.Action begin = () =>
        {
            _gameCtrl.Open();
            _isGameFade = false;
        };
        System.Action update = () =>
        {
            // IsGameEnd and IsPauseEnd share _isGameFade. Whichever flag starts the fade, the
            // target is picked once it ends: Result for game end, Menu for pause.
            if (_isGameFade && !FadeManager.IsFade)
            {
                if (_gameCtrl.IsGameEnd)
                {
                    _stateMachine.SetState(State.Result, logging: true, systemLogging: true);
                }
                if (_gameCtrl.IsPauseEnd)
                {
                    _stateMachine.SetState(State.Menu, logging: true, systemLogging: true);
                }
            }
            if (_gameCtrl.IsGameEnd && !_isGameFade)
            {
                FadeManager.setBlackOut(1, false);
                _isGameFade = true;
            }

            if (_gameCtrl.IsPauseEnd && !_isGameFade)
            {
                FadeManager.setBlackOut(1, false);
                _isGameFade = true;
            }
        };
        System.Action end = () =>
        {
            _gameCtrl.Close();
        };

        _stateMachine.Add(State.Game, begin, update, end);
    }

    void SetupStateResult()
    {
        System.Action<State> begin = (prev) =>
        {
            _resultCtrl.Open();
            // Result always fades in, since both ways into it, from Game and from Tutorial, end
            // with a black fade-out.
            FadeManager.setBlackIn(1, false);
            _isResultFade = false;
        };
        System.Action update = () =>
        {
            if (_isResultFade && !FadeManager.IsFade)
            {
                _stateMachine.SetState(State.Menu, logging: true, systemLogging: true);
            }
            if (_resultCtrl.IsResultEnd && !_isResultFade)
            {
                FadeManager.setBlackOut(1, false);
                _isResultFade = true;
            }
        };
        System.Action<State> end = (next) =>
        {
            _resultCtrl.Close();

            // The tutorial state's end action does nothing, so after a tutorial its panel is still
            // open and is closed here when DreamMan.IsTutorial is set.
            if (Singleton<DreamMan>.Ins.IsTutorial)
            {
                _tutorialCtrl.Close();
            }
        };

        _stateMachine.Add(State.Result, begin, update, end);
    }

    private void SetupStateTutorial()
    {
        System.Action begin = () =>
        {
            _tutorialCtrl.Open();
            _isTutorialFade = false;
            FadeManager.setBlackIn(1, false);
        };
        System.Action update = () =>
        {
            if (_isTutorialFade && !FadeManager.IsFade)
            {
                if (_tutorialCtrl.IsTutorialEnd)
                {
                    _stateMachine.SetState(State.Result, logging: true, systemLogging: true);
                }
                if (_tutorialCtrl.IsPauseEnd)
                {
                    // Closed here by hand because the tutorial state's end action leaves the panel
                    // open.
                    _tutorialCtrl.Close();
                    _stateMachine.SetState(State.Menu, logging: true, systemLogging: true);
                }
            }

            if (_tutorialCtrl.IsTutorialEnd && !_isTutorialFade)
            {
                FadeManager.setBlackOut(1, false);
                _isTutorialFade = true;
            }

            if (_tutorialCtrl.IsPauseEnd && !_isTutorialFade)
            {
                FadeManager.setBlackOut(1, false);
                _isTutorialFade = true;
            }
        };

        System.Action<State> end = (next) =>
        {
        };

        _stateMachine.Add(State.Tutorial, begin, update, end);
    }
}
