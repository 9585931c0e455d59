/*
 * MonoBehaviour base class whose pause flag is serialized in the inspector and exposed through the
 * read/write IsEnablePause property.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class BaseBehaviour : MonoBehaviour
{
    [SerializeField] private bool _IsEnablePause;
    
    public bool IsEnablePause
    {
        get { return this._IsEnablePause; }
        set { this._IsEnablePause = value; }
    }
}
