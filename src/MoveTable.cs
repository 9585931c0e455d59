/*
 * Holds a fixed adjacency table between numbered viewpoints, finds a route between two of them,
 * and maps each viewpoint to a camera bit flag. The table is built on first access to ConnectList,
 * and GetRoot searches it by extending whole paths outward from the start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 各カメラ間の移動経路
/// 0　: EB
/// 1　: 移動室、案内板
/// 2　: ブリッジ、窓
/// 3　: 実験室、実験台、実験室の案内板
/// 4　: キッチン、デスク
/// 5　: 温室、菜園、舞台
/// 6　: 倉庫、試作品
/// 7　: 管理室、案内板
/// 8　: 管理室、案内板
/// 9　: 管理室、案内板
/// 10　: 記念碑
/// 11　: 最初の記念碑
/// 12　: エレベーター
/// 13　: EBのカメラ
/// </summary>
public class MoveTable : Singleton<MoveTable>
{
    List<List<int>> _ConnectList;
    List<List<int>> ConnectList
    {
        get
        {
            // Built lazily, so GetRoot works even if nothing has initialised the table first.
            if (_ConnectList == null)
            {
                InitConnectList();
            }
            return _ConnectList;
        }
    }
    void InitConnectList()
    {
        // Index i lists the viewpoints reachable from i; entry 11 is empty and no entry lists 11,
        // so 11 has no route in or out.
        var TempList = new List<List<int>>();

        TempList.Add(new List<int>() { 1, 2, 3, 4, 5, 6, 7, 12});
        TempList.Add(new List<int>() { 0, 2});
        TempList.Add(new List<int>() { 0, 1});
        TempList.Add(new List<int>() { 0});
        TempList.Add(new List<int>() { 0});
        TempList.Add(new List<int>() { 0});
        TempList.Add(new List<int>() { 0});
        TempList.Add(new List<int>() { 0, 8, 9});
        TempList.Add(new List<int>() { 7, 9});
        TempList.Add(new List<int>() { 7, 8 });
        // Entry 10 leads back to 13, the viewpoint it is entered from.
        TempList.Add(new List<int>() { 13 });
        TempList.Add(new List<int>());
        TempList.Add(new List<int>() { 0, 13 });
        TempList.Add(new List<int>() { 12, 10 });

        _ConnectList = TempList;
    }
    public List<int> GetRoot(int start, int goal, bool isRequireStart = false)
    {
        var temp = new List<int>();

        var List = new List<List<int>>();
        // Each queue item is a whole path; paths are taken with pop_front and longer copies are
        // appended at the end, so shorter paths are checked first and the first one ending at goal
        // has the fewest steps. Example: GetRoot(1, 8) checks [1], then [1,0] and [1,2], and later
        // reaches [1,0,7,8].
        List.push_back(new List<int>() { start });
        while (!Deque.isEmpty(List))
        {
            var now = List.pop_front();
            if (now.back() == goal)
            {
                temp = now;
                break;
            }
            foreach (var val in ConnectList[now.back()])
            {
                var newList = new List<int>(now);
                newList.push_back(val);
                List.Add(newList);
            }
        }

        // Drops the start, so GetRoot(1, 8) returns [0, 7, 8]; when start equals goal the result
        // is empty.
        if (!isRequireStart)
        {
            temp.pop_front();
        }

        // ログ出力
        string log = string.Empty;
        foreach (var l in temp)
        {
            log += l + " => ";
        }
        return temp;
    }
    /// <summary>
    /// Each constant is a distinct single bit, so camera values can be combined or tested with a
    /// bitwise and.
    /// </summary>
    const int CameraNumA = 0x1;
    const int CameraNumB = 0x2;
    const int CameraNumC = 0x4;
    public static int GetRenderingCamera(int point)
    {
        switch (point)
        {
            // Viewpoints 1–2 map to B, 3–6 to A and 7–9 to C; every other number, including
            // unknown ones, maps to 0.
            case 1:
                return CameraNumB;
            case 2:
                return CameraNumB;
            case 3:
                return CameraNumA;
            case 4:
                return CameraNumA;
            case 5:
                return CameraNumA;
            case 6:
                return CameraNumA;
            case 7:
                return CameraNumC;
            case 8:
                return CameraNumC;
            case 9:
                return CameraNumC;
            case 10:
                return CameraNumNoraml;
            case 11:
                return CameraNumNoraml;
            case 12:
                return CameraNumNoraml;
            case 13:
                return CameraNumNoraml;
            case 0:
            default:
                return CameraNumNoraml;
        }
    }
    private const int CameraNumNoraml = 0;
}
