// Stand-in for the Android expansion-file (OBB) loader plug-in (AndroidOBBManage.OBBLoader): the game's data
// ships with it, so the data is reported present and a fetch succeeds at once.
using System;

namespace AndroidOBBManage
{
    public static class OBBLoader
    {
        public static bool IsDone { get { return true; } }

        public static void Fetch(Action onSucceed, Action onError)
        {
            if (onSucceed != null) onSucceed();
        }
    }
}
