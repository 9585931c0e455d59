using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Sound: a mute set on the home screen reaches the mixer, and a requested track plays on an audio source.</summary>
public class SoundTests : GameTest
{
    [Fact]
    public void AMuteSilencesTheMusicGroupAndTheDreamMenuPlaysTheRoomTrack()
    {
        Play.ContinueToHome(SaveDir);
        AudioMixer mixer = Resources.Load<AudioMixer>("Sound/Mixer");
        mixer.GetFloat("BGMVolume", out float volume);
        Assert.True(volume > -80f);
        Play.Tap(Play.Menu + "Button00", 2);
        Play.Tap("MainMenu/SABOT_OS/SettingsUI/Panel/Item00/ToggleMute");
        mixer.GetFloat("BGMVolume", out volume);
        Assert.Equal(-80f, volume);

        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);
        Play.Tap(Play.Menu + "Button07", 5);
        Assert.Contains("bgm_myroom", Singleton<SoundMan>.Ins.PlayingBGMs);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "bgm_myroom");
    }
}
