using UnityEngine;

public static class NumericExtensions
{
    /// <summary>
    /// Remainder that is never negative, for cyclic indexes: Mod(-1, 5) gives 4. A modulus of 0
    /// gives 0.
    /// </summary>
    public static int Mod(this int value, int modulus)
    {
        if (modulus == 0)
        {
            return 0;
        }
        int result = value % modulus;
        return result < 0 ? result + System.Math.Abs(modulus) : result;
    }

    public static float ToRadians(this float degrees)
    {
        return degrees * Mathf.Deg2Rad;
    }
}
