/*
 * Moves this transform to sibling index PriorityIndex at Start, changing its order among its
 * parent's children.
 */
using UnityEngine;

public class SetPriority : MonoBehaviour
{
    public int PriorityIndex;

    void Start()
    {
        transform.SetSiblingIndex(PriorityIndex);
    }

    void Update()
    {

    }

    void SetIndex(int PriorityIndex)
    {
        transform.SetSiblingIndex(PriorityIndex);
    }


}
