/*
 * Plays one voice clip through the SoundControllerBase pipeline. PlayVoice and StopVoice build a
 * request and pass it to SetData, and SetResource loads the clip from the asset bundle for the
 * current character. When a voice ends, RequestNextVoice reports to SoundMan through a sample or a
 * normal callback, unless StopVoice ended it.
 */
using UnityEngine;

public class VoiceController : SoundControllerBase
{

    bool _IsSampleVoice;

    protected override bool SetResource()
    {
        // A custom clip already assigned skips bundle loading.
        if (_IsSetCustomClip)
        {
            return true;
        }

        int characterNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        // Example: character 0 and voice "v001" load "Sound/VO/01/v001".
        Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip>("Sound/VO/" + characterNo.ToString("00") + "/" + CurrentData.name);

        if (Source.clip == null)
        {
            Debug.LogError("ファイルがありません。 path => Sound/VO/" + characterNo.ToString("00") + "/" + CurrentData.name);
            // Returning false reports the missing clip to the base class.
            return false;
        }

        return true;
    }

    protected override void RequestNextVoice()
    {
        // Set by StopVoice, so a stopped voice sends no end callback.
        if (_IsEnd)
        {
            return;
        }

        if (_IsSampleVoice)
        {
            Singleton<SoundMan>.Ins.CallBack_VoiceEndSample();
        }
        else
        {
            Singleton<SoundMan>.Ins.CallBack_VoiceEnd();
        }
    }

    public void PlayVoice(string voice, bool isSampleVoice = false)
    {
        var vdata = new SoundMan.SoundData_BaseClass() {
                                                            name = voice,
                                                            command = SoundMan.Command.Play,
                                                            volType = SoundMan.VolumeControlType.None,
                                                            volValue = 1.0f
                                                        };

        _IsEnd = false;
        // Set before SetData so the end callback picks the right target.
        _IsSampleVoice = isSampleVoice;
        SetData(vdata);
    }

    public void StopVoice()
    {
        var vdata = new SoundMan.SoundData_BaseClass() {
                                                            command = SoundMan.Command.Stop
                                                        };

        _IsEnd = true;
        SetData(vdata);
    }
}
