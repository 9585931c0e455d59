/*
 * Animates a RectTransform's size between WH0 and WH1 with iTween, starting in Start only when
 * isLoop is set. PingPong chooses back-and-forth motion over restarting.
 */
using UnityEngine;

public class UITweenScale : MonoBehaviour
{

  public EaseType scaleEaseType;
  public Vector2 WH0;
  public Vector2 WH1;
  public float scaleTime;
  public float scaleDelay;
  public bool isLoop = true;
  public bool PingPong = true;
  void Start()
  {
    if (isLoop)
    {
      string loopString = PingPong ? "pingpong" : "loop";
      ScaleObject(loopString);
    }
  }
  void Update()
  {
  }

  void ScaleObject(string sLoop)
  {   
    // iTween calls SetScale by name with each interpolated Vector2, which becomes the sizeDelta.
    iTween.ValueTo(gameObject, iTween.Hash("from", WH0, "to", WH1, "time", scaleTime, "delay", scaleDelay, "easetype", scaleEaseType, "looptype", sLoop
        , "onupdate", "SetScale"
        ));  
  }

  void SetScale(Vector2 value)
  {
    gameObject.GetComponent<RectTransform>().sizeDelta = value;
  }

  public enum EaseType { easeOutCirc = 0, easeInCirc, linear, easeOutBack, easeOutElastic, }
}
