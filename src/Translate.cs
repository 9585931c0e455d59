/*
 * Turns MainSystem persona and ending enum values into Japanese display labels, with one overload
 * per enum type. Each persona label carries its category in full-width brackets. A value missing
 * from a switch yields an empty string. The ending overload instead joins a fixed prefix to the
 * enum value's text.
 */
using UnityEngine;

public static class Translate
{
    public static string TranslatePersona(MainSystem.Persona3Kan type)
    {
        // Stays empty for values no case lists, so callers get an empty label rather than an
        // exception.
        string translated = string.Empty;

        switch (type)
        {
            case MainSystem.Persona3Kan.Emotion:
                {
                    translated = "感情（３感）";
                    break;
                }
            case MainSystem.Persona3Kan.Sensation:
                {
                    translated = "感覚（３感）";
                    break;
                }
            case MainSystem.Persona3Kan.Intuition:
                {
                    translated = "直観（３感）";
                    break;
                }
        }

        return translated;
    }

    public static string TranslatePersona(MainSystem.Persona2Kou type)
    {
        string translated = string.Empty;

        switch (type)
        {
            case MainSystem.Persona2Kou.Extrovert:
                {
                    translated = "外向（２向）";
                    break;
                }
            case MainSystem.Persona2Kou.Introvert:
                {
                    translated = "内向（２向）";
                    break;
                }
        }

        return translated;
    }

    /// <summary>
    /// Six labels pair extrovert and introvert with emotion, sensation and intuition. The bracketed
    /// tag keeps them apart from the three-sense labels above, which use the same words.
    /// </summary>
    public static string TranslatePersona(MainSystem.PersonaJung type)
    {
        string translated = string.Empty;

        switch (type)
        {
            case MainSystem.PersonaJung.ExtroEmotion:
                {
                    translated = "外向感情（ユング）";
                    break;
                }
            case MainSystem.PersonaJung.IntroEmotion:
                {
                    translated = "内向感情（ユング）";
                    break;
                }
            case MainSystem.PersonaJung.ExtroSensation:
                {
                    translated = "外向感覚（ユング）";
                    break;
                }
            case MainSystem.PersonaJung.IntroSensation:
                {
                    translated = "内向感覚（ユング）";
                    break;
                }
            case MainSystem.PersonaJung.ExtroIntuition:
                {
                    translated = "外向直観（ユング）";
                    break;
                }
            case MainSystem.PersonaJung.IntroIntuition:
                {
                    translated = "内向直観（ユング）";
                    break;
                }
        }

        return translated;
    }

    public static string TranslatePersona(MainSystem.Persona2Type type)
    {
        string translated = string.Empty;

        switch (type)
        {
            case MainSystem.Persona2Type.Truth:
                {
                    translated = "真相（２タイプ）";
                    break;
                }
            case MainSystem.Persona2Type.Romance:
                {
                    translated = "恋愛（２タイプ）";
                    break;
                }
        }

        return translated;
    }

    /// <summary>
    /// Four labels in do and don't pairs for doubting and provoking, each tagged as a meeting
    /// action.
    /// </summary>
    public static string TranslatePersona(MainSystem.PersonaAction type)
    {
        string translated = string.Empty;

        switch (type)
        {
            case MainSystem.PersonaAction.Doubt:
                {
                    translated = "うたがう（面会行動）";
                    break;
                }
            case MainSystem.PersonaAction.NoDoubt:
                {
                    translated = "うたがわない（面会行動）";
                    break;
                }
            case MainSystem.PersonaAction.Provoking:
                {
                    translated = "あおる（面会行動）";
                    break;
                }
            case MainSystem.PersonaAction.NoProvoking:
                {
                    translated = "あおらない（面会行動）";
                    break;
                }
        }

        return translated;
    }

    public static string TranslatePersona(MainSystem.EndingPoint type)
    {
        // Concatenation calls ToString on the enum, giving the member name, or the bare number for
        // a value with no defined name.
        return ("エンディングポイント : " + type);
    }

}
