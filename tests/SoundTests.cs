using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Sound: the home's track plays on the music channel, a mute set in the settings silences that channel alone, and the dream menu plays the room track.</summary>
public class SoundTests : GameTest
{
    [Fact]
    public void AMuteSilencesTheMusicChannelAloneAndTheDreamMenuPlaysTheRoomTrack()
    {
        Play.ContinueToHome(SaveDir);
        Assert.Contains("<bgm_myroom, BGM -4 dB>", HostInput.Show("Common/Sound/BGM"));
        Play.Tap(Play.Menu + "Button00", 0.3f);
        Assert.Contains("<se_menubeep, SE -4 dB>", HostInput.Show("Common/Sound/SE"));
        Play.Wait(2);
        Play.Tap("MainMenu/SABOT_OS/SettingsUI/Panel/Item00/ToggleMute");
        AudioMixer mixer = Resources.Load<AudioMixer>("Sound/Mixer");
        mixer.GetFloat("BGMVolume", out float volume);
        Assert.Equal(-80f, volume);
        Assert.Contains("<bgm_myroom, BGM muted>", HostInput.Show("Common/Sound/BGM"));
        Play.Tap("MainMenu/SABOT_OS/SettingsUI/Panel/Item00/ToggleMute");
        Assert.Contains("<bgm_myroom, BGM -4 dB>", HostInput.Show("Common/Sound/BGM"));

        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);
        Play.Tap(Play.Menu + "Button07", 5);
        Assert.Contains("bgm_myroom", Singleton<SoundMan>.Ins.PlayingBGMs);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "bgm_myroom");
    }
}
