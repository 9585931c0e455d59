using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Serialised settings for vowel detection: F1/F2 formant centres per vowel and sample counts.
/// </summary>
[System.Serializable]
public class VowelDataGeneraterSettings
{

    // ********************

    // vowel center:
    // (Japanese: American English)
    // /a/: あ (a?)
    public float aCenterF1;
    public float aCenterF2;

    // /i/: い (ee) 
    public float iCenterF1;
    public float iCenterF2;

    // /u/: う (oo) 
    public float uCenterF1;
    public float uCenterF2;

    // /e/: え (e)
    public float eCenterF1;
    public float eCenterF2;

    // /o/: お (oh)
    public float oCenterF1;
    public float oCenterF2;

    // ********************


    // /a/: あ (a?)
    public int aSample;

    // /i/: い (ee = 2) 
    public int iSample;

    // /u/: う (oo = 1) 
    public int uSample;

    // /e/: え (e)
    public int eSample;

    // /o/: お (oh)
    public int oSample;


    /// ベースだけ別で用意
    public bool isUseBaseSampleNum = true;



    /// <summary>
    /// Relative path, appended to a base directory elsewhere.
    /// </summary>
    public string Path_Voice = "/The Lock/"; // データベース（ボイス類）の相対パス
 
    //LPCの長さ
    public int lpcOrder = 28;

    // F1, F2の計算に使われる予備データ数
    public int sampleNum = 954;


    /// <summary>
    /// Used only when isNormalize is true by the consumer.
    /// </summary>
    public int NormalizeOrder = 10;


    //整音するか
    public bool isNormalize = false;

    //音量をチェックするか
    public bool isVolumeCheck = false;

    /// <summary>
    /// Editor foldout state saved with the settings.
    /// </summary>
    public bool Foldout_CallibClip = true;
    public bool Foldout_CallibData = true;



}
