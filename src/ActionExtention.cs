/*
 * Extension methods that invoke System.Action and UnityAction delegates taking zero to four
 * arguments, and do nothing when the delegate is null, so callers can fire optional callbacks
 * without their own null check.
 */
using UnityEngine;

public static class ActionExtention
{
  /// <summary>
  /// The null-conditional invoke reads the delegate once, so a multicast delegate runs each
  /// subscriber in order.
  /// </summary>
  public static void Call(this System.Action action)
  {
    action?.Invoke();
  }
  public static void Call<T>(this System.Action<T> action, T arg1)
  {
    action?.Invoke(arg1);
  }
  public static void Call<T1, T2>(this System.Action<T1, T2> action, T1 arg1, T2 arg2)
  {
    action?.Invoke(arg1, arg2);
  }
  public static void Call<T1, T2, T3>(this System.Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
  {
    action?.Invoke(arg1, arg2, arg3);
  }
  public static void Call<T1, T2, T3, T4>(this System.Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
  {
    action?.Invoke(arg1, arg2, arg3, arg4);
  }

  /// <summary>
  /// The UnityAction overloads repeat the System.Action ones because the two delegate types are
  /// distinct.
  /// </summary>
  public static void Call(this UnityEngine.Events.UnityAction action)
  {
    action?.Invoke();
  }
  public static void Call<T>(this UnityEngine.Events.UnityAction<T> action, T arg1)
  {
    action?.Invoke(arg1);
  }
  public static void Call<T1, T2>(this UnityEngine.Events.UnityAction<T1, T2> action, T1 arg1, T2 arg2)
  {
    action?.Invoke(arg1, arg2);
  }
  public static void Call<T1, T2, T3>(this UnityEngine.Events.UnityAction<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
  {
    action?.Invoke(arg1, arg2, arg3);
  }
  public static void Call<T1, T2, T3, T4>(this UnityEngine.Events.UnityAction<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
  {
    action?.Invoke(arg1, arg2, arg3, arg4);
  }
}
