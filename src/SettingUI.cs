/*
 * Runs a settings screen that ties three volume rows (BGM, SE, voice), a master play toggle and
 * two two-position sliders to a working copy of the options held in SettingInfo. Awake finds each
 * control by child path and registers its change callbacks. OnEnable loads the options from
 * MainSystem and pushes them onto the controls. Each callback edits the working copy and writes it
 * back through SaveData, and OnDisable writes it once more and persists the Option save data.
 * Volume and mute of each channel are kept consistent, and the master toggle is recomputed after
 * every channel change.
 */
using UnityEngine;
using UnityEngine.Events;

public class SettingUI : UIMonoBehaviour
{
    /// <summary>
    /// Volume used by ResetDefault for every channel, and given to a channel that is unmuted while
    /// its volume is 0.
    /// </summary>
    private static readonly int StandardVolume = 4;
    
    private UIButton _Reset;           // 設定をデフォルトに戻す
    private UIMuteAndSlider _Bgm;      // 音楽の設定項目
    private UIMuteAndSlider _Se;       // SEの設定項目
    private UIMuteAndSlider _Voice;    // 音声の設定項目
    private UIToggle _AllPlay;         // 全てのミュート状態
    private UISlider _AutoPlay;        // オートモードのカスタム
    private UISlider _NoSleep;         // スリープの制御スライダー

    //仮設定を扱うクラス
    private SettingInfo _Info = new SettingInfo();

    //初回起動
    private void Awake()
    {
        // The callbacks registered here read the control fields only when they fire, so the setup
        // order matters only in that all fields must be assigned before OnEnable calls ApplayUI.
        SetupResetAction();
        SetupBgmAction();
        SetupSeAction();
        SetupVoiceAction();
        SetupMute();
        SetupAutoPlay();
        SetupNoSleep();
    }

    //画面を開いた
    private void OnEnable()
    {
        // Reloaded on every open, so the controls reflect the stored options rather than whatever
        // was left in _Info last time.
        _Info.LoadFromSaveData();
        
        LogUI("セーブデータから設定をロードしました。");
        ApplayUI(_Info);

        //ヘッダータブ操作
        if (UIMan.SaboHeaderTab != null)
        {
            UIMan.SaboHeaderTab.Open();
            UIMan.SaboHeaderTab.ClearAndCreatePanel("設定");
        }
    }

    //画面を閉じた
    private void OnDisable()
    {
        // SaveData hands the values to MainSystem; the following Save call writes the Option save
        // data.
        _Info.SaveData();
        SaveDataManager.I.Save<Save.Option>();

        LogUI("セーブデータに設定をセーブしました。");

        //ヘッダータブ操作
        if (UIMan.SaboHeaderTab != null)
        {
            UIMan.SaboHeaderTab.Close();
        }
    }

    //リセットのセットアップ
    private void SetupResetAction()
    {
        // Two layouts are supported: the default button path is tried first, then the header
        // button path.
        _Reset = AddDeepChildComponent<UIButton>("Panel/DefaultBtn/Button");

        //サボデフォルトは専用のUI
        if (_Reset == null)
            _Reset = AddDeepChildComponent<UIButton>("Panel/Head00/Button");

        //選択した瞬間にリセット確認ダイアログを表示する
        System.Action changeAction = () => 
        {
            CreateResetDialog();
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };

        _Reset.SetupAction(changeAction);
    }

    //リセットダイアログを表示する
    private void CreateResetDialog()
    {
        var buttonEvents = new DialogSystem.ButtonEvents();

        // Button 0 confirms the reset. The working copy is reset first so that the controls and
        // the stored config both receive the defaults.
        buttonEvents.button0event = delegate
        {
            LogUI("設定をリセットしました。");
            
            _Info.ResetDefault();
            ApplayUI(_Info);
            _Info.SaveData();
        };

        // Button 1 cancels and leaves every setting as it is.
        buttonEvents.button1event = delegate
        {
            //なにもしない
        };

        Singleton<DialogSystem>.Ins.CreateDialog("dia_1800", buttonEvents);
    }

    /// <summary>
    /// 音楽の設定
    /// </summary>
    private void SetupBgmAction()
    {
        _Bgm = AddDeepChildComponent<UIMuteAndSlider>("Panel/Item00");

        //音の大きさ変更
        System.Action<int> changeAction = (index) =>
        {
            // Trace: BGM muted at volume 3, slider moved to 5, so it is unmuted and its row shows
            // playing, volume becomes 5 and the master toggle turns on. Slider moved to 0 while
            // playing, so volume becomes 0 and IsPlayBgm becomes false.
            LogUI("BGMの大きさ変更 : {0} -> {1}", _Info.VolumeBgm, index);
            
            // Unmuting must happen before the volume is stored, and muting at 0 after it, so a
            // move to 0 always ends muted.
            SetPlayIfMuteAndVolumeOneOrMore(ref _Info.IsPlayBgm, index, ref _Bgm); //0以外ならミュートは解除
            _Info.VolumeBgm = index;
            SetMuteIfZeroVolume(ref _Info.IsPlayBgm, index);                       //0ならミュート
            SetAllPlayIfChange(ref _Info);                                         //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
        };
        
        //再生切り替え（ミュート）
        System.Action<bool> isPlayChangeAction = (isPlay) =>
        {
            LogUI("BGMの再生制御 : {0} -> {1}", _Info.IsPlayBgm, isPlay);
             
            // Unmuting at volume 0 first sets the volume to StandardVolume (4) and moves the
            // slider, so the channel never plays at silence. Muting leaves the volume untouched.
            SetDefaultVolumeIfPlayAndVolumeZero(isPlay, ref _Info.VolumeBgm, ref _Bgm); //再生するとき、音が0ならVolumeStandardへ  
            _Info.IsPlayBgm = isPlay;
            SetAllPlayIfChange(ref _Info); //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
        };


        _Bgm.Setup(changeAction, isPlayChangeAction);
    }

    /// <summary>
    /// SEの設定
    /// </summary>
    private void SetupSeAction()
    {
        _Se = AddDeepChildComponent<UIMuteAndSlider>("Panel/Item01");

        //音の大きさ変更
        System.Action<int> changeAction = (index) =>
        {
            // Same order as the BGM row; the UI_OK sound plays afterwards so the user hears the
            // new level.
            LogUI("SEの大きさ変更 : {0} -> {1}", _Info.VolumeSe, index);
            
            SetPlayIfMuteAndVolumeOneOrMore(ref _Info.IsPlaySe, index, ref _Se);   //0以外ならミュートは解除
            _Info.VolumeSe = index;
            SetMuteIfZeroVolume(ref _Info.IsPlaySe, index);                        //0ならミュート
            SetAllPlayIfChange(ref _Info);                                         //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
            
            //ボリューム確認音を再生
            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
        };
        
        //再生切り替え（ミュート）
        System.Action<bool> isPlayChangeAction = (isPlay) =>
        {
            LogUI("SEの再生制御 : {0} -> {1}", _Info.IsPlaySe, isPlay);
             
            // Same rule as BGM: unmuting at volume 0 restores StandardVolume.
            SetDefaultVolumeIfPlayAndVolumeZero(isPlay, ref _Info.VolumeSe, ref _Se); //再生するとき、音が0ならVolumeStandardへ 
            _Info.IsPlaySe = isPlay;
            SetAllPlayIfChange(ref _Info); //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
        };

        _Se.Setup(changeAction, isPlayChangeAction);
    }

    /// <summary>
    /// 音声の設定
    /// </summary>
    private void SetupVoiceAction()
    {
        _Voice = AddDeepChildComponent<UIMuteAndSlider>("Panel/Item02");

        //音の大きさ変更
        System.Action<int> changeAction = (index) =>
        {
            // Same order as the BGM row, followed by a sample voice clip played at the new level.
            LogUI("Volumeの大きさ変更 : {0} -> {1}", _Info.VolumeVoice, index);
            
            SetPlayIfMuteAndVolumeOneOrMore(ref _Info.IsPlayVoice, index, ref _Voice); //0以外ならミュートは解除
            _Info.VolumeVoice = index;
            SetMuteIfZeroVolume(ref _Info.IsPlayVoice, index);                         //0ならミュート
            SetAllPlayIfChange(ref _Info);                                             //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
            
            //ボリューム確認音を再生
            SoundMan.PlaySampleVoice("vo1_tel90_017");
        };
        
        //再生切り替え（ミュート）
        System.Action<bool> isPlayChangeAction = (isPlay) =>
        {
            LogUI("Volumeの再生制御 : {0} -> {1}", _Info.IsPlayVoice, isPlay);
                 
            // Same rule as BGM: unmuting at volume 0 restores StandardVolume.
            SetDefaultVolumeIfPlayAndVolumeZero(isPlay, ref _Info.VolumeVoice, ref _Voice);  //再生するとき、音が0ならVolumeStandardへ 
            _Info.IsPlayVoice = isPlay;
            SetAllPlayIfChange(ref _Info);                           //他二つのミュート状態にも影響するので常に制御
            _Info.SaveData();
        };

        _Voice.Setup(changeAction, isPlayChangeAction);
    }

    /// <summary>
    /// ミュート
    /// </summary>
    private void SetupMute()
    {
        _AllPlay = AddDeepChildComponent<UIToggle>("Panel/Item03/ToggleMute");

        //ミュート状態を切り替える
        System.Action<bool> changeAction = (isPlay) =>
        {
            // Sets all three play flags and row displays to the toggle value. Volumes are not
            // changed, and IsPlayAll in _Info is not recomputed here.
            LogUI("Muteの制御 : {0} -> {1}", _Info.IsPlayAll, isPlay);
            
            _Bgm.SetPlayOrMute(isPlay);
            _Se.SetPlayOrMute(isPlay);
            _Voice.SetPlayOrMute(isPlay);
            
            _Info.IsPlayBgm = isPlay;
            _Info.IsPlaySe = isPlay;
            _Info.IsPlayVoice = isPlay;
            _Info.SaveData();
        };

        _AllPlay.SetupAction(changeAction);
    }

    //オートプレイ
    private void SetupAutoPlay()
    {
        _AutoPlay = AddDeepChildComponent<UISlider>("Panel/Item04/Slider");

        //オートプレイを変更する
        System.Action<int> changeAction = (index) =>
        {
            // Only slider position 1 means on; any other index turns auto play off.
            var isOnAutoPlay = (index == 1);
            
            LogUI("オートプレイの制御 : {0} -> {1}", _Info.IsAutoPlay, isOnAutoPlay);
            
            _Info.IsAutoPlay = isOnAutoPlay;
            _Info.SaveData();
            
            //変更時は効果音を
            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
        };

        _AutoPlay.Setup(changeAction);
    }

    //スリープ
    private void SetupNoSleep()
    {
        _NoSleep = AddDeepChildComponent<UISlider>("Panel/Item05/Slider");

        //スリープ無効を変更する
        System.Action<int> changeAction = (index) =>
        {
            // Position 1 turns sleep prevention on; any other index turns it off.
            var isNoSleep = (index == 1);

            LogUI("スリープ無効の制御 : {0} -> {1}", _Info.IsNoSleep, isNoSleep);

            _Info.IsNoSleep = isNoSleep;
            _Info.SaveData();

            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
        };

        _NoSleep.Setup(changeAction);
    }

    //全体のUIに反映
    private void ApplayUI(SettingInfo info)
    {
        // Pushes every field of info onto its control; the master toggle shows the derived
        // IsPlayAll rather than a stored flag.
        _Bgm.SetSliderAndMute(info.VolumeBgm, info.IsPlayBgm);
        _Se.SetSliderAndMute(info.VolumeSe, info.IsPlaySe);
        _Voice.SetSliderAndMute(info.VolumeVoice, info.IsPlayVoice);
        _AllPlay.SetOnOff(info.IsPlayAll);
        _AutoPlay.SetSlider(info.IsAutoPlay);
        _NoSleep.SetSlider(info.IsNoSleep);
    }


    //一つでも音量が0以外ならミュートを解除して、各UI表示更新
    private void SetAllPlayIfChange(ref SettingInfo info)
    {
        // IsPlayAll is true when at least one channel is both playing and above volume 0. For
        // example, BGM muted, SE at 0 and voice playing at 2 gives true.
        info.IsPlayAll = info.CheckOneOrMorePlay();
        _AllPlay.SetOnOff(info.IsPlayAll);
    }

    //音量０になったらミュート
    private void SetMuteIfZeroVolume(ref bool isPlay, int index)
    {
        // Only volume 0 forces a mute; any other volume leaves the flag as it is.
        if (index != 0)
            return;

        isPlay = false;
    }

    //ミュートの時スライダーに触ったら音量が0以外のときミュート解除
    private void SetPlayIfMuteAndVolumeOneOrMore(ref bool isPlay, int index, ref UIMuteAndSlider component)
    {
        //ミュートのとき音量が0以外ならミュート解除
        if (!isPlay)
        {
            // A muted channel is unmuted only when the new volume is above 0. Example: muted,
            // slider to 0 stays muted; muted, slider to 2 plays.
            if (index != 0)
            {
                isPlay = true;
                component.SetPlayOrMute(true);
            }
        }
    }

    //ミュート解除の状況でかつボリュームが0のとき、デフォルトの音量にして表示を更新
    private void SetDefaultVolumeIfPlayAndVolumeZero(bool flag, ref int volume, ref UIMuteAndSlider component)
    {
        // Nothing happens when muting, or when unmuting at a nonzero volume.
        if (flag == false)
            return;

        if (volume != 0)
            return;

        volume = StandardVolume;
        component.SetSlider(StandardVolume, true);
    }

    /// <summary>
    /// 設定を変更した時に使う
    /// </summary>
    [System.Serializable]
    private class SettingInfo
    {
        /// <summary>
        /// Volumes are slider indices; 0 means silent and is treated as muted.
        /// </summary>
        public int VolumeBgm;
        public int VolumeSe;
        public int VolumeVoice;

        /// <summary>
        /// Play flags are the inverse of the Mute flags in the save data; LoadFromSaveData and
        /// SaveData invert them.
        /// </summary>
        public bool IsPlayBgm; //ミュートではない
        public bool IsPlaySe;
        public bool IsPlayVoice;
        
        /// <summary>
        /// IsPlayAll is derived from the channel fields and is not passed to SetConfig; it is
        /// recomputed on load and on reset.
        /// </summary>
        public bool IsPlayAll;
        public bool IsAutoPlay;
        public bool IsNoSleep;


        //ミュートはフラグが逆
        public bool IsMuteBgm { get { return !IsPlayBgm; } }
        /// <summary>
        /// These inverted views are what SaveData passes to SetConfig.
        /// </summary>
        public bool IsMuteSe { get { return !IsPlaySe; } }
        public bool IsMuteVoice { get { return !IsPlayVoice; } }


        //デフォルトへ
        public void ResetDefault()
        {
            // With every channel playing at StandardVolume, CheckOneOrMorePlay below returns true.
            VolumeBgm = StandardVolume;
            VolumeSe = StandardVolume;
            VolumeVoice = StandardVolume;
            IsPlayBgm = true;
            IsPlaySe = true;
            IsPlayVoice = true;

            IsPlayAll = CheckOneOrMorePlay();
            IsAutoPlay = false;
            IsNoSleep = false;
        }

        //セーブデータからデータをロード
        public void LoadFromSaveData()
        {
            // Reads from MainSystem.Option and inverts the mute flags into play flags.
            VolumeBgm = Singleton<MainSystem>.Ins.Option.VolumeBGM;
            VolumeSe = Singleton<MainSystem>.Ins.Option.VolumeSE;
            VolumeVoice = Singleton<MainSystem>.Ins.Option.VolumeVoice;
            IsPlayBgm = !Singleton<MainSystem>.Ins.Option.IsMuteBGM;
            IsPlaySe = !Singleton<MainSystem>.Ins.Option.IsMuteSE;
            IsPlayVoice = !Singleton<MainSystem>.Ins.Option.IsMuteVoice;
            
            IsPlayAll = CheckOneOrMorePlay();
            IsAutoPlay = Singleton<MainSystem>.Ins.Option.IsAutoPlay;
            IsNoSleep = Singleton<MainSystem>.Ins.Option.IsNoSleep;
        }

        //セーブデータへ書き込み
        public void SaveData()
        {
            //NullReference対策
            if (Singleton<MainSystem>.Ins == null)
                return;

            // Arguments go in volume and mute pairs per channel, then auto play and sleep
            // prevention. If the MainSystem instance is missing, the changes stay only in this
            // copy.
            Singleton<MainSystem>.Ins.SetConfig(VolumeBgm, IsMuteBgm, VolumeSe, IsMuteSe, VolumeVoice, IsMuteVoice, IsAutoPlay, IsNoSleep);
        }

        //ミュート状態にしておくかを判断
        public bool CheckOneOrMorePlay()
        {
            // True unless every channel is silent, as decided by IsAllMute.
            return !IsAllMute();
        }

        //ユーザーの設定で、音を何も流さない状態
        private bool IsAllMute()
        {
            // A channel counts as silent when it is muted or at volume 0; true is returned only
            // when BGM, SE and voice are all silent.
            if (IsPlayBgm == false || VolumeBgm == 0)
            {
                if (IsPlaySe == false || VolumeSe == 0)
                {
                    if (IsPlayVoice == false || VolumeVoice == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
