using System;
using UnityEngine;

/// <summary>
/// Number helpers: comparisons, the trapezoid used to tilt the torso, skin colours, player damage and aiming angles.
/// </summary>
public static class MathUtil
{
    public const float TOLERANCE = 0.0001f;
    /// <summary>
    /// GetSkinColorByStat maps stats from 0 to this value around the colour wheel.
    /// </summary>
    public const float MAX_SKIN_STAT = 18f;

    /// <summary>
    /// a compared with b, e.g. Compare(3, 2, GREATER_THAN) is true.
    /// </summary>
    public static bool Compare(int a, int b, CompareType compareType)
    {
        switch (compareType)
        {
            case CompareType.LESS_THAN:
                return a < b;
            case CompareType.LESS_THAN_OR_EQUAL:
                return a <= b;
            case CompareType.EQUAL:
                return a == b;
            case CompareType.GREATER_THAN:
                return a > b;
            default:
                return a >= b;
        }
    }

    public static bool GreaterThanOrEqualTo(float a, float b)
    {
        return a > b || Math.Abs(a - b) < TOLERANCE;
    }

    public static bool LessThanOrEqualTo(float a, float b)
    {
        return a < b || Math.Abs(a - b) < TOLERANCE;
    }

    /// <summary>
    /// The number formed by the digits in the text, e.g. "arm12" gives 12; 0 when there are none.
    /// </summary>
    public static int ExtractInt(string text)
    {
        string digits = "";
        foreach (char c in text)
        {
            if (char.IsDigit(c))
            {
                digits += c;
            }
        }
        return digits.Length == 0 ? 0 : int.Parse(digits);
    }

    /// <summary>
    /// A skin colour for a stat value: 0 to MAX_SKIN_STAT goes once around the hue wheel at a fixed saturation and brightness.
    /// </summary>
    public static Color GetSkinColorByStat(float stat)
    {
        float hue = Mathf.Clamp(stat / MAX_SKIN_STAT, 0, 1) * 6f;
        float saturation = 0.6f;
        float value = 0.9f;
        float chroma = value * saturation;
        float x = chroma * (1 - Math.Abs(hue % 2f - 1));
        float m = value - chroma;
        float r = 0, g = 0, b = 0;
        switch ((int)hue % 6)
        {
            case 0: r = chroma; g = x; break;
            case 1: r = x; g = chroma; break;
            case 2: g = chroma; b = x; break;
            case 3: g = x; b = chroma; break;
            case 4: r = x; b = chroma; break;
            default: r = chroma; b = x; break;
        }
        return new Color(r + m, g + m, b + m);
    }

    /// <summary>
    /// In a right trapezoid with parallel sides a and b and slanted side c, the other leg (the side between a and b), e.g.
    /// (4, 1, 5) gives 4. NaN when c is shorter than the difference of a and b.
    /// </summary>
    public static float GetTrapezoidLegLength(float a, float b, float c)
    {
        return (float)Math.Sqrt(c * c - (a - b) * (a - b));
    }

    /// <summary>
    /// The acute angle, in degrees, between the slanted side c and the parallel sides of that trapezoid, d being its other
    /// leg, e.g. (4, 1, 5, 4) gives about 53.13. NaN when there is no such trapezoid (d is NaN).
    /// </summary>
    public static float GetTrapezoidAcuteAngle(float a, float b, float c, float d)
    {
        return (float)(Math.Atan2(d, Math.Abs(a - b)) * 180.0 / Math.PI);
    }

    /// <summary>
    /// The damage a player's weapon does: one, plus one for each attack point of its part.
    /// </summary>
    public static int GetPlayerAttack(int attackStatPoint)
    {
        return 1 + attackStatPoint;
    }

    /// <summary>
    /// The angle, in degrees, of the line from one transform to the other, e.g. to a point 3 right and 4 up it is about
    /// 53.13.
    /// </summary>
    public static float GetRotateAngle(Transform from, Transform to)
    {
        Vector3 diff = to.position - from.position;
        return (float)(Math.Atan2(diff.y, diff.x) * 180.0 / Math.PI);
    }
}
