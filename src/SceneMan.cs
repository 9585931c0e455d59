/*
 * Changes scenes in a coroutine on the single instance. It waits for any change already in
 * progress, fades to black, deactivates every registered SceneController except the target's, and
 * optionally resets or loads in-game data. It then loads the scene, activates the target's
 * controller, optionally plays the OS start-up animation, and fades back in. MainMenu and
 * Monitoring are loaded together. When both are registered, a switch between them skips the fade
 * and the loading and only swaps which controller is active. A one-shot ending flag reroutes the
 * next MainMenu request to Title.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーンの切り替え
/// 各シーンの根の SceneController を登録して、表示中のシーンだけに SceneActive(true) を送る
/// メインメニューと監視は一緒に読み込んだまま表示を切り替え、その他のシーンは読み直す
/// インゲームに入るとき（NEW_GAME / CONTINUE）はセーブを作り直す・読み込んでから初期化する
/// </summary>
public class SceneMan : Singleton<SceneMan>
{
    public enum Scene
    {
        Title,
        MainMenu,
        Adventure,
        Visitation,
        Dream,
        Monitoring,
    }

    private const float FadeTime = 0.5f;

    /// <summary>
    /// The list is static, so it outlives Single-mode loads. Destroyed Unity objects compare equal
    /// to null, which is why the lookups below skip null entries.
    /// </summary>
    private static readonly List<SceneController> _Controllers = new List<SceneController>();

    private static bool _IsEndingAfter;

    /// <summary>
    /// 切り替え中
    /// </summary>
    public bool IsSceneChange { get; private set; }

    public static void AddController(SceneController controller)
    {
        if (!_Controllers.Contains(controller))
        {
            _Controllers.Add(controller);
        }
    }

    public static void RemController(SceneController controller)
    {
        _Controllers.Remove(controller);
    }

    /// <summary>
    /// エンディング後のイベントを始める。次にメインメニューへ戻るときはタイトルへ戻る
    /// </summary>
    public static void SetEndingAfter()
    {
        _IsEndingAfter = true;
    }

    /// <summary>
    /// シーンを切り替える
    /// isAnimation: OS の起動演出を見せる
    /// </summary>
    public static void Change(Scene scene, bool isAnimation = false, SysDef.InGameStartState inGameStartState = SysDef.InGameStartState.NONE)
    {
        if (Ins == null)
        {
            Debug.LogError("SceneMan がありません " + scene);
            return;
        }
        // Each call starts its own coroutine. Overlapping calls line up behind IsSceneChange and
        // run one after another.
        Ins.StartCoroutine(Ins.ChangeCoroutine(scene, isAnimation, inGameStartState));
    }

    /// <summary>
    /// 時間帯の変化を全シーンに知らせる
    /// </summary>
    public void TimeChange(MainSystem.TimeZone zone)
    {
        // Iterating over a copy lets a controller register or unregister during the callback
        // without breaking the loop.
        foreach (SceneController controller in _Controllers.ToArray())
        {
            controller.TimeChange(zone);
        }
    }

    private static int ToBuildIndex(Scene scene)
    {
        switch (scene)
        {
            case Scene.Title: return SceneDefine.Title;
            case Scene.MainMenu: return SceneDefine.MainMenu;
            case Scene.Adventure: return SceneDefine.Adventure;
            case Scene.Visitation: return SceneDefine.Visitation;
            case Scene.Dream: return SceneDefine.Dream;
            default: return SceneDefine.LoadMonitoringHaruto;
        }
    }

    private static bool IsHome(Scene scene)
    {
        return scene == Scene.MainMenu || scene == Scene.Monitoring;
    }

    private static bool IsLoaded(Scene scene)
    {
        return _Controllers.Any(c => c != null && c.Scene == scene);
    }

    private IEnumerator ChangeCoroutine(Scene scene, bool isAnimation, SysDef.InGameStartState inGameStartState)
    {
        while (IsSceneChange)
        {
            yield return null;
        }
        IsSceneChange = true;

        // The flag is consumed here, so only one MainMenu request after the ending is turned into
        // Title.
        if (scene == Scene.MainMenu && _IsEndingAfter)
        {
            _IsEndingAfter = false;
            scene = Scene.Title;
        }

        // メインメニューと監視が両方あるなら、表示を入れ替えるだけ
        bool isSwitchOnly = IsHome(scene) && IsLoaded(Scene.MainMenu) && IsLoaded(Scene.Monitoring);

        if (!isSwitchOnly)
        {
            FadeManager.setBlackOut(FadeTime);
            // Polling until no fade is active also waits out any fades queued earlier.
            while (FadeManager.IsFade)
            {
                yield return null;
            }
        }

        foreach (SceneController controller in _Controllers.ToArray())
        {
            if (controller != null && controller.Scene != scene)
            {
                controller.SceneActive(false);
            }
        }

        // The in-game data is prepared before the load, so it is ready when the new scenes start.
        yield return StartCoroutine(StartInGame(inGameStartState));

        if (!isSwitchOnly)
        {
            // ホームは監視を先に読む（メインメニューのマスコットが監視の状態を見るため）
            yield return SceneManager.LoadSceneAsync(ToBuildIndex(IsHome(scene) ? Scene.Monitoring : scene), LoadSceneMode.Single);
            if (IsHome(scene))
            {
                yield return SceneManager.LoadSceneAsync(ToBuildIndex(Scene.MainMenu), LoadSceneMode.Additive);
            }
            // 新しいシーンの Start を待つ
            yield return null;
        }

        // If several registered controllers match, the first one is activated.
        SceneController target = _Controllers.FirstOrDefault(c => c != null && c.Scene == scene);
        if (target != null)
        {
            target.SceneActive(true);
        }

        if (isAnimation)
        {
            yield return StartCoroutine(PlayStartUp());
        }

        if (!isSwitchOnly)
        {
            // The fade-in is only queued. IsSceneChange clears while the fade is still running.
            FadeManager.setBlackIn(FadeTime);
        }

        IsSceneChange = false;
    }

    /// <summary>
    /// NEW_GAME はインゲームのセーブを作り直し、CONTINUE は読み込む。どちらも最後にインゲームの初期化を行う
    /// </summary>
    private IEnumerator StartInGame(SysDef.InGameStartState inGameStartState)
    {
        switch (inGameStartState)
        {
            case SysDef.InGameStartState.NEW_GAME:
                SaveDataManager.RefleshAllSaveData(false, true);
                break;
            case SysDef.InGameStartState.CONTINUE:
                SaveDataManager.I.LoadInGameData();
                // Forcing InitRate to 1 makes the wait below pass immediately for CONTINUE.
                SaveDataManager.I.InitRate = 1f;
                break;
            default:
                // NONE, and any other value, skips all in-game initialisation.
                yield break;
        }

        // NEW_GAME waits here until the save refresh reports full progress.
        while (SaveDataManager.I.InitRate < 1f)
        {
            yield return null;
        }

        Singleton<InGameInitializer>.Ins.Initialize();
        while (Singleton<InGameInitializer>.Ins.Rate < 1f)
        {
            yield return null;
        }

        // 続きからは、セーブの進行中のシナリオを予約し直す（自動イベントの予約はメモリにしかない）
        if (inGameStartState == SysDef.InGameStartState.CONTINUE)
        {
            Singleton<ScenarioMan>.Ins.ProgressScenario(Singleton<ScenarioMan>.Ins.InProgressID);
        }
    }

    /// <summary>
    /// OS の起動演出（共通UIの SABOTStartUp）
    /// </summary>
    private IEnumerator PlayStartUp()
    {
        GameObject startUp = GameObject.FindGameObjectWithTag("Common").GetDeepChildObject("SABOTStartUp");
        Animator anim = startUp != null ? startUp.GetComponent<Animator>() : null;
        if (anim == null)
        {
            yield break;
        }
        startUp.SetActive(true);
        anim.Play("StartUp", 0, 0f);
        // One frame passes before the end check, so the animator has already entered StartUp when
        // it is tested.
        yield return null;
        while (!anim.IsEndAnimation("StartUp"))
        {
            yield return null;
        }
        startUp.SetActive(false);
    }
}
