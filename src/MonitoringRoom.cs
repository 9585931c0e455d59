/*
 * Shows or hides the Target objects depending on whether the sibling SceneController has focus. It
 * also exposes the cheer and door controllers and a switch for the makura child. Awake resolves
 * the child components by fixed paths, Update acts only when IsFocus changes, and SceneStart runs
 * the same check at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonitoringRoom : Singleton<MonitoringRoom>, ISceneEventHandler
{
	public const string DoorObjectName = "r001_00_k";
	public const string CheerObjectName = "r001_01_k";
	private const string DoorObjectPath = "r001/" + DoorObjectName;
	private const string CheerObjectPath = "r001/" + CheerObjectName;

    SceneController cache;

    public List<GameObject> Target = new List<GameObject>();

    public bool IsVisible
    {
        get { return _IsVisible; }
    }
    bool _IsVisible = true;

    public CheerController CheerCtrl { get; private set; }
    public DoorController DoorCtrl { get; private set; }

	#region UnityEvents

	private void Awake()
    {
		// Children are found relative to this transform, so the r001 hierarchy has to exist under
		// it when Awake runs.
		CheerCtrl = transform.FindChild(CheerObjectPath).GetComponent<CheerController>();
		DoorCtrl = transform.FindChild(DoorObjectPath).GetComponent<DoorController>();
		cache = GetComponent<SceneController>();

        Makura = transform.FindChild("r001/makura").gameObject;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Acts only on a change of focus; because _IsVisible starts true, nothing is toggled until
        // IsFocus is first seen false.
        if (_IsVisible != cache.IsFocus)
        {
            _IsVisible = cache.IsFocus;
            foreach (var o in Target)
            {
                // Passing true includes inactive children, so their renderers are already in the
                // right state when they are activated later.
                foreach (var r in o.GetComponentsInChildren<Renderer>(true))
                {
					r.enabled = _IsVisible;
                }
                foreach (var g in o.GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
                {
                    g.enabled = _IsVisible;
                }
            }
        }
    }
	#endregion UnityEvents

	GameObject Makura;
    public void SetVisibleMakura(bool isVisible)
    {
        // Looked up again when it is missing, in case this is called before Awake has run.
        if (Makura == null)
        {
            Makura = transform.FindChild("r001/makura").gameObject;
        }
        Makura.SetActive(isVisible);
    }

	#region ISceneEventHandler

	/// <summary>シーンに入ったタイミング</summary>
	public void SceneStart()
    {
        Update();
    }
    /// <summary>シーンから出たタイミング</summary>
    public void SceneEnd()
    {
    }

	#endregion ISceneEventHandler
}
