/*
 * Serializable record of a name, multi-line info text and four color bytes. It defaults to empty
 * strings, with r, g and b at 0 and a at 255.
 */
using UnityEngine;
using System;
[System.Serializable]
public class CD_Resource
{
    public string name;

    [TextArea]
    public string info;

    public byte a;
    public byte b;
    public byte g;
    public byte r;

    public CD_Resource()
    {
        name = string.Empty;
        info = string.Empty;

        r = 0;
        g = 0;
        b = 0;
        a = 255;
    }
}
