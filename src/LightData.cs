/*
 * Holds three lighting presets for one Unity Light and copies them between the component and its
 * local transform. The Save methods capture the current light and transform into a preset, and the
 * Load methods write a preset back; both can be triggered from inspector buttons declared on the
 * dummy int fields. The light ends up enabled only while both the loaded preset's Enable flag and
 * the scene-active flag set by LightController are true. Each instance registers with
 * LightController in OnEnable and unregisters in OnDisable.
 */
using UnityEngine;

/// <summary>
/// ライトに情報を記録する
/// </summary>
public class LightData : MonoBehaviour
{

    /// <summary>
    /// The three presets are serialized structs, so the Save methods write straight into these
    /// fields.
    /// </summary>
    [Header("朝情報")]
    public LightSetting Morning;//朝情報
    [Header("昼情報")]
    public LightSetting Daytime;//昼情報
    [Header("夜情報")]
    public LightSetting Night;//夜情報

    /// <summary>シーンがアクティブか </summary>
    bool isSceneAcitve = true;
    /// <summary>セーブ用</summary>
    [Header("セーブ(現在のライト情報を保存します)")]
    [Button("SaveMorning", "朝情報にセーブ")]
    public int _DummySM;

    [Button("SaveDaytime", "昼情報にセーブ")]
    public int _DummySD;

    [Button("SaveNight", "夜情報にセーブ")]
    public int _DummySN;

    /// <summary>ロード用</summary>
    [Header("ロード(保存した設定を反映します）")]
    [Button("LoadMorning", "朝情報をロード")]
    [Space(20f)]

    public int _DummyLM;
    [Button("LoadDaytime", "昼情報をロード")]
    public int _DummyLD;
    [Button("LoadNight", "夜情報をロード")]
    public int _DummyLN;

    /// <summary>原点座標のライトONのフラグ </summary>
    bool isSetingEnabled = true;

    /// <summary>初期化処理を実行します。</summary>
    public void Start()
    {
      
    }

    /// <summary>更新処理を実行します。</summary>
    public void Update()
    {


    }

    /// <summary>現在のライトを朝にセーブする</summary>
    public void SaveMorning()
    {
        // Enable records what the light currently shows, so saving while the scene is unfocused
        // stores false even if the preset should light.
        Morning.Enable = GetComponent<Light>().enabled;
        Morning.Pos = transform.localPosition;
        // Position and rotation are local, relative to the parent, not world space.
        Morning.Rot = transform.localEulerAngles;
        Morning.Color = GetComponent<Light>().color;
        Morning.Intensity = GetComponent<Light>().intensity;
        Morning.Range = GetComponent<Light>().range;
    }
    /// <summary>現在のライトを昼にセーブする</summary>
    public void SaveDaytime()
    {
        Daytime.Enable = GetComponent<Light>().enabled;
        Daytime.Pos = transform.localPosition;
        Daytime.Rot = transform.localEulerAngles;
        Daytime.Color = GetComponent<Light>().color;
        Daytime.Intensity = GetComponent<Light>().intensity;
        Daytime.Range = GetComponent<Light>().range;
    }

    /// <summary>現在のライトを夜にセーブする</summary>
    public void SaveNight()
    {
        Night.Enable = GetComponent<Light>().enabled;
        Night.Pos = transform.localPosition;
        Night.Rot = transform.localEulerAngles;
        Night.Color = GetComponent<Light>().color;
        Night.Intensity = GetComponent<Light>().intensity;
        Night.Range = GetComponent<Light>().range;
    }
    /// <summary>朝情報をロードする</summary>
    public void LoadMorning()
    {
        // Enable is not written to the Light directly; it is kept here and combined with the scene
        // flag in LightCheck.
        isSetingEnabled = Morning.Enable;
        transform.localPosition = Morning.Pos;
        transform.localEulerAngles = Morning.Rot;
        GetComponent<Light>().color = Morning.Color;
        GetComponent<Light>().intensity = Morning.Intensity;
        GetComponent<Light>().range = Morning.Range;


        //点灯状態をチェック
        LightCheck();
    }

    /// <summary>昼情報をロードする</summary>
    public void LoadDaytime()
    {
        // Same steps as LoadMorning, with the afternoon preset that LightController uses for the
        // Afternoon time zone.
        isSetingEnabled = Daytime.Enable;
        transform.localPosition = Daytime.Pos;
        transform.localEulerAngles = Daytime.Rot;
        GetComponent<Light>().color = Daytime.Color;
        GetComponent<Light>().intensity = Daytime.Intensity;
        GetComponent<Light>().range = Daytime.Range;

        //点灯状態をチェック
        LightCheck();
    }
    /// <summary>夜情報をロードする</summary>
    public void LoadNight()
    {
        // Same steps, with the night preset.
        isSetingEnabled = Night.Enable;
        transform.localPosition = Night.Pos;
        transform.localEulerAngles = Night.Rot;
        GetComponent<Light>().color = Night.Color;
        GetComponent<Light>().intensity = Night.Intensity;
        GetComponent<Light>().range = Night.Range;

        //点灯状態をチェック
        LightCheck();
    }

    /// <summary>コンポーネントのアクティベーション時に実行される </summary>
    public void OnEnable()
    {
        // Registering also schedules a refresh, so a light enabled mid-scene gets the current time
        // zone's preset on the controller's next Update.
        Singleton<LightController>.Ins.AddData(this);
    }

    /// <summary>ライトの状態を切り替える </summary>
    public bool lightenable
    {
        set
        {
            // The flag is stored so that a later preset load still respects scene focus.
            isSceneAcitve = value;

            LightCheck();
        }
    }

    /// <summary>ライトの状態を判定する</summary>
    public void LightCheck()
    {
        //マネージャの状態及び、原点座標ライトフラグを見て、切り替え
        GetComponent<Light>().enabled = this.isSceneAcitve && isSetingEnabled;
    }
    /// <summary>コンポーネントの非アクティベーション時に実行される </summary>
    public void OnDisable()
    {
        // Skips unregistering when no controller instance is available.
        if (Singleton<LightController>.Ins != null)
        {
            Singleton<LightController>.Ins.RemoveData(this);
        }
    }

    /// <summary>
    /// Intensity's Range attribute only limits the inspector slider to 0 to 8; code can assign any
    /// value.
    /// </summary>
    [System.Serializable]
    public struct LightSetting
    {
        /// <summary>ライトをオンにするか</summary>
        public bool Enable;

        /// <summary>原点座標</summary>
        public Vector3 Pos;

        /// <summary>原点回転</summary>
        public Vector3 Rot;

        /// <summary>ライトの効果範囲距離</summary>
        public float Range;

        /// <summary>ライトの色 </summary>
        public Color Color;

        /// <summary>ライトの強さ</summary>
        [Range(0f, 8f)]
        public float Intensity;

    }
}
