/*
 * Event-system targets receive TimeChange with a MainSystem.TimeZone value.
 */
using UnityEngine.EventSystems;

public interface ITimeChangeHandler : IEventSystemHandler
{
    void TimeChange(MainSystem.TimeZone zone);
}
