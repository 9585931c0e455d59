/*
 * Helpers for UIMapPanel: they build the destination sentence from the location name and clear all
 * four animator triggers before reopening.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIMapPanel : UIMonoBehaviour
{
  void SetText(UIDef.Location location)
  {
    // text
    var locationName = UIDef.ToName(location);
    _Text.text = locationName + "に向かう";
  }

  void ResetAnimTrigger()
  {
    _Anim.ResetTrigger("MapDialogOpen");
    _Anim.ResetTrigger("MapDialogClose");
    _Anim.ResetTrigger("MapDialogNone");
    _Anim.ResetTrigger("MapDialogNormal");
  }
}
