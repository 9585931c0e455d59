/// <summary>
/// Holds COMMON as a const string, so the compiler inlines its value wherever it is referenced.
/// </summary>
public static class Tag
{
    public const string COMMON = "Common";
}
