/*
 * Chains AudioSource playback between objects. Once this source passes 10000 samples, it tells
 * NextSource to start after a delay timed to land when this source reaches NextSamples. It then
 * stops itself once that point is passed. RecvPlay is exposed as an inspector button, so a chain
 * can be started by hand.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class NewSplitLoopTest : MonoBehaviour {
    const int PlayReadyWaitTrigger = 10000;
    private AudioSource _MySource;
    public AudioSource MySource { get { _MySource = _MySource ?? GetComponent<AudioSource>() ; return _MySource; } }

    public int CurrentSamples;

    public bool isPlaying;

    public NewSplitLoopTest NextSource;
    public int NextSamples;
    public bool isNextReady;

    [Button("RecvPlay", "func", 0)]
    public int playstarttrigger;
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        CurrentSamples = MySource.timeSamples;

        isPlaying = MySource.isPlaying;

        // Example: at 10200 samples with NextSamples 441000, the next source gets 430800 samples,
        // about 9.77 s at 44100 Hz.
        if (!isNextReady && MySource.timeSamples > PlayReadyWaitTrigger) {
            if(NextSource != null) {
                Debug.Log(gameObject.name + " PlayReadyWaitTrigger ( " + MySource.timeSamples + " )");
                NextSource.RecvPlay(NextSamples - MySource.timeSamples);
            }
            // Set even without a NextSource, so the trigger fires once and the stop check below
            // takes effect.
            isNextReady = true;
        }

        if(isNextReady && MySource.timeSamples > NextSamples) {
            MySource.Stop();
        }
    }

    public void RecvPlay(int samples)
    {
        Debug.Log(gameObject.name + " RecvPlay ( " + samples + " )");

        Debug.Log(gameObject.name + " frequency : " + MySource.clip.frequency);

        // Samples are converted using this source's clip frequency, not the sender's.
        float playtime = (float)samples / MySource.clip.frequency;
        
        Debug.Log(gameObject.name + " IncomingTime : " + playtime);

        MySource.PlayDelayed(playtime);

        // Reset so this source will later trigger its own NextSource.
        isNextReady = false;
    }
}
