using System;

public static class StringExtensions
{
    public static string RemoveLineBreaks(this string lines)
    {
        string replacement = string.Empty;
        // "\r\n" must be replaced before "\r" and "\n", otherwise a Windows line break would
        // become two replacements instead of one.
        return lines.Replace("\r\n", replacement).Replace("\r", replacement).Replace("\n", replacement);
    }
 
    public static string RemoveLineBreaksWithSpace(this string lines)
    {
        string replacement = " ";
        // Each line break, including a "\r\n" pair, becomes exactly one space because the pair is
        // handled first.
        return lines.Replace("\r\n", replacement).Replace("\r", replacement).Replace("\n", replacement);
    }
 
    public static string ReplaceLineBreaksWithString(this string lines, string replacement)
    {
        // A null lines throws NullReferenceException; a null replacement removes the breaks, as
        // string.Join treats it as empty.
        return string.Join(replacement, lines.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
    }
}
