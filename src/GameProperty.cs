using System.Collections.Generic;

/// <summary>
/// Element-wise sums and differences of stat lists (resists, damages), one entry per element.
/// </summary>
public static class GameProperty
{
    /// <summary>
    /// A new list as long as the longer one; a missing entry counts as 0.
    /// </summary>
    public static List<double> SumGameProperty(List<double> first, List<double> second)
    {
        return Combine(first, second, 1);
    }

    public static List<double> SubGameProperty(List<double> first, List<double> second)
    {
        return Combine(first, second, -1);
    }

    static List<double> Combine(List<double> first, List<double> second, int sign)
    {
        int countFirst = first != null ? first.Count : 0;
        int countSecond = second != null ? second.Count : 0;
        int count = System.Math.Max(countFirst, countSecond);
        List<double> result = new List<double>(count);
        for (int i = 0; i < count; i++)
        {
            double a = i < countFirst ? first[i] : 0;
            double b = i < countSecond ? second[i] : 0;
            result.Add(a + sign * b);
        }
        return result;
    }
}
