/*
 * Builds the shop dialog's list. Each Open destroys the previous rows, then clones the hidden
 * template once per ID in AdventureMan.Ins.SelectShopList, labelled with a bullet and the item
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIMapShopPanel : UIMonoBehaviour
{
  void UpdateTopicPanel()
  {
    // 古いtopicを削除
    DestroyTopicPanel();

    foreach (var setShopId in AdventureMan.Ins.SelectShopList)
    {
      var shopName = ItemMan.Ins.GetName(setShopId);

      var joinStr = "・" + shopName + "\n";

      CreateTopicPanel(joinStr);
    }
  }

  GameObject CreateTopicPanel(string msg)
  {
    var g = Instantiate<GameObject>(_TopicPrefab);
    g.transform.SetParent(_ListParent, false);
    g.SetActive(true);
    _TopicList.Add(g);

    var text = g.GetComponentInChildren<Text>();

    // A clone is still kept and tracked when the message is empty or it has no Text child, so
    // DestroyTopicPanel removes it later.
    if (msg == string.Empty)
    {
      return g;
    }
    if (text == null)
    {
      return g;
    }

    text.text = msg;

    return g;
  }

  void DestroyTopicPanel()
  {
    foreach (var i in _TopicList)
    {
      Destroy(i);
    }
    _TopicList.Clear();
  }

  void ResetAnimTrigger()
  {
    _Anim.ResetTrigger("MapDialogOpen");
    _Anim.ResetTrigger("MapDialogClose");
    _Anim.ResetTrigger("MapDialogNone");
    _Anim.ResetTrigger("MapDialogNormal");
  }
}
