/*
 * Waits each frame until OBBLoader reports done, then creates the shared common UI prefabs under
 * this transform exactly once.
 */
using AndroidOBBManage;

public class UICommonCtrl : UIMonoBehaviour
{
    /// ////////////////////////////////////
    #region override

    #endregion

    /// ////////////////////////////////////
    ///  プロパティ
    /// ////////////////////////////////////
    #region プロパティ

    #endregion

    /// ////////////////////////////////////
    #region メンバ変数

    private bool isInitEnd = false;
    #endregion

    /// ////////////////////////////////////
    #region unity function
    void Update()
    {
        // Polling goes on every frame even after setup; Init returns at once when isInitEnd is
        // set.
        if (OBBLoader.IsDone)
        {
            Init();
        }
    }
    #endregion

    /// ////////////////////////////////////
    #region public 関数
    #endregion

    /// ////////////////////////////////////
    #region private 関数

    private void Init()
    {
        if (this.isInitEnd) return;
        CreateFromResources("Prefabs/UI/Common/BackLog", transform);
        CreateFromResources("Prefabs/UI/Common/AboutItem", transform);
        CreateFromResources("Prefabs/UI/Common/SelectItem", transform);
        CreateFromResources("Prefabs/UI/Common/OS_Footer_and_Header", transform);
        CreateFromResources("Prefabs/UI/Common/Btn_Corner", transform);
        CreateFromResources("Prefabs/UI/Common/Dialog", transform);
        CreateFromResources("Prefabs/UI/Common/SABOTStartUp", transform);
        CreateFromResources("Prefabs/UI/Common/Loading", transform);
        // Set only after all eight prefabs are requested, so later frames never create duplicates.
        this.isInitEnd = true;
    }
    #endregion
}
