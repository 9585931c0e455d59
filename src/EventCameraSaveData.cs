/*
 * Converts camera data to and from a serializable list of resources: Save rebuilds the list from
 * an array, and Load creates one CameraData per stored resource, in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventCameraSaveData
{
    public List<CameraDataResource> Data = new List<CameraDataResource>();

    public EventCameraSaveData()
    {

    }

    public void Save(CameraData[] input)
    {
        // Clearing first makes each Save replace earlier contents instead of appending.
        Data.Clear();
        foreach (CameraData data in input)
        {
            CameraDataResource resource = data.ToReource();
            Data.Add(resource);
        }
    }

    public List<CameraData> Load()
    {
        List<CameraData> list = new List<CameraData>();

        foreach (CameraDataResource data in Data)
        {
            CameraData cameraData = new CameraData(data);
            list.Add(cameraData);
        }
        return list;
    }
}
