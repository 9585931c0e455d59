/*
 * Inspector helper whose Button attributes name two methods: Search copies the TopicMan entry for
 * ID into data, and Add passes ID to TopicMan's AddStockTopic.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class Debug_TopicController : MonoBehaviour
{
    public string ID;

    [Button("Search", "Search")]
    public int _dummy1;

    public TopicMan.TopicTableData data;

    [Button("Add", "Add")]
    public int _dummy2;

    void Search()
    {
        data = Singleton<TopicMan>.Ins.GetTopicData( ID );
        return;
    }

    void Add()
    {
        Singleton<TopicMan>.Ins.AddStockTopic( ID );
        return;
    }

}
