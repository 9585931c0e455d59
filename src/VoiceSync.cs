/*
 * Drives lip sync for voice playback. At Start it loads the vowel table for the current character.
 * VoiceSet looks up one voice's vowel sequence by name. While SoundMan reports a voice playing,
 * Update steps through that sequence at SpiltFrame entries per second and raises OnTalkUpdate each
 * time the entry changes.
 */
using UnityEngine;

public class VoiceSync:Singleton<VoiceSync>
{
    /// <summary>
    /// Vowel entries per second of voice, so each entry lasts 1/20 s.
    /// </summary>
    public static int SpiltFrame = 20; //目標fps
    public VowelDataSet VowelDataList = new VowelDataSet();

    string[] _vowels;
    float voicetimer = 0;
    public bool isActive = false;
    int oldindex = 0;

    /// <summary>
    /// 母音に変化があった時に呼ぶDelegateの定義
    /// </summary>
    public delegate void TalkUpdateEventListener(string vowel);

    static TalkUpdateEventListener clp;

    /// <summary>
    /// 母音変化イベント
    /// </summary>
    public TalkUpdateEventListener OnTalkUpdate = (string vowel) => { };

    public void Awake()
    {
        CheckInstance();
    }
    void Start()
    {
        // CharacterNoNow + 1 selects the table, and only the values 1 and 2 have a data path.
        DataListInit(Singleton<MainSystem>.Ins.CharacterNoNow + 1);

    }
    void DataListInit(int p)
    {
        string pass = string.Empty;
        switch (p)
        {
            case 1:
                pass = "Data/Voice/VowelData01";
                break;
            case 2:
                pass = "Data/Voice/VowelData02";
                break;
        }
        // The load is asynchronous. VowelDataList is replaced when it completes, and until then
        // VoiceSet searches the default-constructed set.
        TextAssetUtility.OpenAssetAsync<VowelDataSet>(this, pass, x => { VowelDataList = x;});
        return;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // When no voice is playing, the component only clears isActive. The timer and the vowel
        // sequence are kept.
        if(!Singleton<SoundMan>.Ins.IsPlayVoice)
        {
            isActive = false;
            return;
        }

        voicetimer += Time.deltaTime;
        if(_vowels != null)
        {
            // For example, at voicetimer 0.27 s the index is 0.27 / 0.05 = 5.4, truncated to 5.
            int index = (int)(voicetimer / (1.0f/ SpiltFrame));
            if(index >= 0 && index < _vowels.Length)
            {
                if(oldindex != index)
                {
                    oldindex = index;
                    string p = _vowels[index];
                    OnTalkUpdate(p);
                }
            }
            else
            {
                // Past the end of the sequence, isActive is cleared but the timer keeps running.
                isActive = false;
            }

        }
	}

    public void VoiceSet (string name)
    {
        VowelData vowelData = GetVowelData(name);
        if(vowelData == null)
        {
            return;
        }
        voicetimer = 0;
        isActive = true;
        // Setting oldindex to -1 makes the first frame at index 0 raise the event.
        oldindex = -1;
        VoiceClear();
        _vowels = vowelData.vowels;
    }
    public void VoiceClear()
    {
        _vowels = null;
    }

    /// <summary>
    /// Returns the first entry whose voice_name matches, or null. With null, VoiceSet returns early
    /// and the current sequence stays in place.
    /// </summary>
    private VowelData GetVowelData(string name)
    {
        if(VowelDataList == null)
        {
            Debug.LogError("[VoiceSync] NotFound Data"+name);
            return null;
        }

        foreach(VowelData x in VowelDataList.Data)
        {
            if(x.voice_name == name) return x;
        }
        return null;
    }
}
