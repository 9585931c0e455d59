/*
 * While enabled, registers this object's Selectable with SelectableManager and removes it when
 * disabled, so that list only holds enabled selectables.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SelectableをManagerに登録するスクリプト
/// SelectableManagerクラスがないと動かない
/// </summary>
[RequireComponent(typeof(Selectable))]
public class ResisterSelectable : MonoBehaviour
{
    [SerializeField]
    private Selectable _selectable;

    public Selectable selectable
    {
        get
        {
            // The serialized reference is used when set; otherwise the component is fetched once
            // and cached.
            _selectable = _selectable ?? (_selectable = GetComponent<Selectable>());
            return _selectable;
        }
    }

    /// <summary>
    /// 起動時に追加
    /// </summary>
    public void OnEnable()
    {
        SelectableManager.Add(selectable);
    }

    /// <summary>
    /// 終了時に削除
    /// </summary>
    public void OnDisable()
    {
        SelectableManager.Rem(selectable);
    }
}
