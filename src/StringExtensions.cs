/*
 * String helpers fall into three groups: null and empty checks with number and enum parsing,
 * substring and counting helpers, and Unity rich-text markup. Number parsing uses the invariant
 * culture and returns a fixed fallback instead of throwing. The markup helpers wrap text in color
 * tags. They also measure and cut text while skipping the tags that TagEnd recognises (color,
 * size, b and i), so a typewriter-style reveal can count only visible characters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// 文字列の拡張メソッド
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// 値がある（null でも空でもない）
    /// </summary>
    public static bool HasValue(this string self)
    {
        return !string.IsNullOrEmpty(self);
    }

    /// <summary>
    /// Counterpart of HasValue; being an extension, it can be called on a null reference and
    /// returns true for it.
    /// </summary>
    public static bool IsNullOrEmpty(this string self)
    {
        return string.IsNullOrEmpty(self);
    }

    /// <summary>
    /// string.Format の短縮
    /// </summary>
    public static string Formats(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// 整数に変換する。数値でなければ -1
    /// </summary>
    public static int ToInt(this string self)
    {
        int value;
        // Parsing ignores the device culture; "-1", "abc", null and "1,000" (thousands separators
        // are not allowed by NumberStyles.Integer) all come back as -1.
        return int.TryParse(self, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
    }

    /// <summary>
    /// 小数に変換する。数値でなければ 0
    /// </summary>
    public static float ToFloat(this string self)
    {
        float value;
        // "1.5" reads as 1.5 on every device because of the invariant culture; anything unparsable
        // gives 0, the same as a real "0".
        return float.TryParse(self, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    /// <summary>
    /// 列挙子の名前から値に変換する
    /// </summary>
    public static T ToEnum<T>(this string self) where T : struct
    {
        // Enum.Parse is case-sensitive and throws on null or an unknown name, unlike the
        // fallback-returning parsers above.
        return (T)Enum.Parse(typeof(T), self);
    }

    /// <summary>
    /// 末尾から length 文字を取り出す（足りなければ全体）
    /// </summary>
    public static string SubStringLast(this string self, int length)
    {
        // Example: "abcdef" with length 3 gives "def"; with length 6 or more the string comes back
        // unchanged.
        if (self.Length <= length)
        {
            return self;
        }
        return self.Substring(self.Length - length);
    }

    /// <summary>
    /// 末尾から fromEnd 文字目から length 文字を取り出す
    /// </summary>
    public static string SubStringLast(this string self, int fromEnd, int length)
    {
        // Start is Length - fromEnd: "abcdef" with fromEnd 4 and length 2 starts at index 2 and
        // gives "cd"; a range outside the string makes Substring throw.
        return self.Substring(self.Length - fromEnd, length);
    }

    /// <summary>
    /// どれかと一致する
    /// </summary>
    public static bool IsAny(this string self, params string[] values)
    {
        // LINQ Contains on a string array compares with default string equality, which is ordinal
        // and case-sensitive.
        return values.Contains(self);
    }

    /// <summary>
    /// 含まれる value の数
    /// </summary>
    public static int CountString(string self, string value)
    {
        int count = 0;
        // Each search resumes after the end of the previous match, so matches never overlap:
        // "aaaa" with "aa" counts 2, not 3.
        for (int i = self.IndexOf(value, StringComparison.Ordinal); i >= 0; i = self.IndexOf(value, i + value.Length, StringComparison.Ordinal))
        {
            count++;
        }
        return count;
    }

    // ---- リッチテキストの色付け ----
    public static string Coloring(this string self, string color)
    {
        // Produces Unity rich-text markup, e.g. "hi" with "red" becomes <color=red>hi</color>.
        return "<color=" + color + ">" + self + "</color>";
    }

    public static string ColorHex(this string self, string hex)
    {
        // A leading '#' is added only when missing, so "ff0000" and "#ff0000" both give
        // <color=#ff0000>.
        return Coloring(self, hex.StartsWith("#") ? hex : "#" + hex);
    }

    public static string Red(this string self) { return Coloring(self, "red"); }
    public static string Cyan(this string self) { return Coloring(self, "cyan"); }
    public static string Yellow(this string self) { return Coloring(self, "yellow"); }
    public static string Orange(this string self) { return Coloring(self, "orange"); }
    public static string LightBlue(this string self) { return Coloring(self, "lightblue"); }
    public static string Lime(this string self) { return Coloring(self, "lime"); }
    public static string Olive(this string self) { return Coloring(self, "olive"); }

    /// <summary>
    /// 行数（空なら 0）
    /// </summary>
    public static int CountLine(this string self)
    {
        // Lines are newline count plus one: "a\nb" is 2, and "a\n" is also 2 because the empty
        // last line counts.
        return string.IsNullOrEmpty(self) ? 0 : CountString(self, "\n") + 1;
    }

    /// <summary>
    /// タグ（&lt;...&gt;）を除いた文字数
    /// </summary>
    public static int GetLengthWithoutTag(this string self)
    {
        int count = 0;
        // A recognised tag is skipped whole by jumping i to its '>'; the loop's i++ then moves
        // past it. Any other '<' counts as a visible character. Example: "<color=red>ab</color>"
        // gives 2.
        for (int i = 0; i < self.Length; i++)
        {
            int end = TagEnd(self, i);
            if (end > i)
            {
                i = end;
                continue;
            }
            count++;
        }
        return count;
    }

    /// <summary>
    /// タグを除いて visibleChars 文字目までを取り出す。タグは切らずに残し、開いたままの色タグは閉じる
    /// </summary>
    public static string GetTextUpToMiddle(this string self, int visibleChars)
    {
        var result = new StringBuilder();
        int open = 0;
        int count = 0;
        // Tags are always copied, even past the limit. The loop stops only on reaching the first
        // visible character beyond visibleChars, so tags right after the cut point stay in the
        // result.
        for (int i = 0; i < self.Length; i++)
        {
            int end = TagEnd(self, i);
            if (end > i)
            {
                string tag = self.Substring(i, end - i + 1);
                // open goes up for each opening tag and down for each closing tag, tracking how
                // many are still unclosed at the cut.
                open += tag.StartsWith("</") ? -1 : 1;
                result.Append(tag);
                i = end;
                continue;
            }
            if (count >= visibleChars)
            {
                break;
            }
            result.Append(self[i]);
            count++;
        }
        // Example: "<color=red>abc</color>" with 2 stops at 'c' with open at 1, giving
        // "<color=red>ab</color>".
        for (; open > 0; open--)
        {
            result.Append("</color>");
        }
        return result.ToString();
    }

    /// <summary>
    /// i がタグの始まりならその終わりの位置、そうでなければ -1
    /// </summary>
    private static int TagEnd(string self, int i)
    {
        if (self[i] != '<')
        {
            return -1;
        }
        int end = self.IndexOf('>', i);
        if (end < 0)
        {
            return -1;
        }
        // The text between '<' and '>' has a leading '/' removed, so opening and closing forms
        // match alike; "</color>" yields "color" and "<size=20>" yields "size=20".
        string body = self.Substring(i + 1, end - i - 1).TrimStart('/');
        // The index of '>' is returned only for these tag names. Callers treat any result not
        // greater than i as plain text, which includes -1.
        return (body.StartsWith("color") || body == "b" || body == "i" || body.StartsWith("size")) ? end : -1;
    }
}
