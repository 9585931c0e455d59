/*
 * Loads event camera presets from a text asset, applies one by ID to the child EventCamera, and
 * then switches CameraChanger to the event camera; ExecuteInEditMode makes Awake load them in the
 * editor too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EventCamera : MonoBehaviour
{
    public List<CameraData> DataList;
    const string SAVEPATHHaruto = "Data/EventCameraDataHaruto";
    const string SAVEPATHAoi = "Data/EventCameraDataAoi";

    public Transform TargetTransform;
    public Camera TargetCamera;

    void Awake()
    {
        TargetTransform = transform.FindChild("EventCamera");
        TargetCamera = TargetTransform.GetComponent<Camera>();
        ResourceLoad();
    }

    public void SetCamera(string id)
    {
        // An unknown ID changes nothing, including which camera is active.
        CameraData targetData = GetData(id);
        if (targetData == null)
            return;
        TargetTransform.localPosition = targetData.Position;
        TargetTransform.localEulerAngles = targetData.Rotation;
        TargetCamera.fieldOfView = targetData.fieldOfView;
        Singleton<CameraChanger>.Ins.Change(CameraChanger.MonitoringCameraType.CameraEvent);
    }

    public void ResourceLoad()
    {
        EventCameraSaveData saveData = TextAssetUtility.OpenAsset<EventCameraSaveData>(GetSavePath());
        DataList = saveData.Load();
    }

    private string GetSavePath()
    {
        // Both branches return SAVEPATHHaruto, so the loaded file does not depend on MainSystem.
        if (Singleton<MainSystem>.Ins == null)
        {
            return SAVEPATHHaruto;
        }
        else
            return SAVEPATHHaruto;
    }
    private CameraData GetData(string ID)
    {
        // This is a linear scan: the first preset with a matching ID wins, and null is returned
        // when none matches.
        for (int i = 0; i < DataList.Count; i++)
        {
            if (DataList[i].ID == ID)
                return DataList[i];
        }
        return null;
    }

}
