/*
 * Lets callers invoke Func delegates with zero to four arguments without checking for null first.
 * A null delegate yields default(TR) instead of throwing.
 */
using System;

public static class FuncExtension
{
    public static TR Call<TR>(this Func<TR> func)
    {
        // default(TR) is null for reference types, 0 for int and false for bool, so a caller
        // cannot tell a null delegate from one that returned that value.
        return func != null ? func() : default(TR);
    }
    public static TR Call<T1, TR>(this Func<T1, TR> func, T1 arg1)
    {
        return func != null ? func(arg1) : default(TR);
    }
    public static TR Call<T1, T2, TR>(this Func<T1, T2, TR> func, T1 arg1, T2 arg2)
    {
        return func != null ? func(arg1, arg2) : default(TR);
    }
    public static TR Call<T1, T2, T3, TR>(this Func<T1, T2, T3, TR> func, T1 arg1, T2 arg2, T3 arg3)
    {
        return func != null ? func(arg1, arg2, arg3) : default(TR);
    }
    public static TR Call<T1, T2, T3, T4, TR>(this Func<T1, T2, T3, T4, TR> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        return func != null ? func(arg1, arg2, arg3, arg4) : default(TR);
    }
}
