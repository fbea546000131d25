/*
 * Maps the Name enum to fixed Color values through the colors array, whose order must match the
 * enum's, so a name's integer is its index (red is 1, brown is 7).
 */
using System;
using UnityEngine;

public class sbColor
{
    public enum Name
    {
        white,
        red,
        green,
        blue,
        orange,
        yellow,
        purple,
        brown
    }
    public static readonly Color white = Color.white;
    public static readonly Color red = new Color32(254, 56, 73, 255);
    public static readonly Color orange = new Color(1f, .5f, 0f);
    public static readonly Color yellow = new Color(1f, 1f, 0f);
    public static readonly Color green = new Color32(162, 238, 34, 255);
    public static readonly Color blue = new Color32(42, 235, 233, 255);
    public static readonly Color purple = new Color(.5f, 0f, 1f);
    public static readonly Color brown = new Color(.6f, .3f, .1f);

    public static Color[] colors = new Color[] { white, red, green, blue, orange, yellow, purple, brown };

    /// <summary>
    /// Linear search by exact Color equality; a color not in the table falls back to white.
    /// </summary>
    public static Name GetNameFromColor(Color color)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            if (color == colors[i])
            {
                return (Name)i;
            }
        }
        return Name.white;
    }

    public static Color GetColorFromName(Name name)
    {
        return colors[(Int32)name];
    }
}
