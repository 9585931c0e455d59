// Stand-in for the MasterAudio audio plug-in (DarkTonic.MasterAudio): RoomObject.cs imports the namespace and
// calls nothing from it, so it holds no members.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio : UnityEngine.MonoBehaviour { }
}
