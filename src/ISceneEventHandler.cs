/*
 * Event-system targets that implement this receive SceneStart and SceneEnd calls.
 */
using UnityEngine.EventSystems;

public interface ISceneEventHandler : IEventSystemHandler
{
    void SceneStart();

    void SceneEnd();
}
