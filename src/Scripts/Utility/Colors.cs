/*
 * Shared color constants, built as Unity Colors from 0–255 channel values divided by 255. Two of
 * them also have hex strings with the same channels (F1 B0 4E for C_GOLD, 7A 26 0F for C_RED) for
 * places that take a color as text.
 */
using UnityEngine;

public static class Colors
{
    public static readonly Color C_GOLD = new Color(241.0f / 255.0f, 176.0f / 255.0f, 78.0f / 255.0f);
    public static readonly string C_GOLD_HEX = "#F1B04E";
    public static readonly Color C_SILVER = new Color(160.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f);
    /// <summary>
    /// Same grey as C_SILVER, but with alpha 74/255 (about 0.29), so it draws partly transparent.
    /// </summary>
    public static readonly Color C_SILVER_ALPHA = new Color(160.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f, 74.0f / 255.0f);
    public static readonly Color C_BRIGHT_RED = new Color(255.0f / 255.0f, 55.0f / 255.0f, 9.0f / 255.0f);
    public static readonly Color C_RED = new Color(122.0f / 255.0f, 38.0f / 255.0f, 15.0f / 255.0f);
    public static readonly string C_RED_HEX = "#7A260F";
    public static readonly Color C_DARK_GREY = new Color(24.0f / 255.0f, 24.0f / 255.0f, 24.0f / 255.0f);
}
