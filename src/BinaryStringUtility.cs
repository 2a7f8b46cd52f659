using System;

using System.Globalization;
public class BinaryStringUtility
{
    /// <summary>
    /// Converts a Binary String into a single byte
    /// </summary>
    public static byte[] ConvertBinaryStringToByte(string a_BinaryString)
    {
        // Always returns a single byte.
        byte[] bytes = new byte[1];

        // Parses base 2. An input over 8 digits whose value passes 255, such as "100000000",
        // overflows and throws.
        bytes[0] = Convert.ToByte(a_BinaryString.Substring(0, a_BinaryString.Length), 2);

        return bytes;
    }

    /// <summary>
    /// Takes the last a_Values characters in order, so for "10110" with 3 the result is
    /// {true,true,false}. Any character other than '1' reads as false.
    /// </summary>
    public static bool[] ConvertBinaryStringToBoolList(string a_BinaryString, int a_Values)
    {
        int boolIndex = 0;
        bool[] boolList = new bool[a_Values];

        // If a_Values exceeds the string length, the start index is negative and indexing throws.
        for (int i = a_BinaryString.Length - a_Values; i < a_BinaryString.Length; i++)
        {
            boolList[boolIndex] = a_BinaryString[i].Equals('1');
            boolIndex++;
        }

        return boolList;
    }

    /// <summary>
    /// Converts the String into a title case where it capatizes the first letter then the rest of the lower
    /// </summary>
    public static string ToProperCase(string a_strText)
    {
        if (string.IsNullOrEmpty(a_strText))
            return string.Empty;

        // Start with the first character.
        string result = a_strText[0].ToString();

        // Convert the result to upper case.
        result = result.ToUpper();

        // Add the remainder of the string.
        if (a_strText.Length > 1)
            result += a_strText.Remove(0, 1).ToLower();

        return result;
    }

    /// <summary>
    /// Lowercases first, because ToTitleCase leaves all-caps words unchanged. The result depends on
    /// the thread's current culture.
    /// </summary>
    public static string ToTitleCase(string a_strText)
    {
        return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(a_strText.ToLower());
    }
}
