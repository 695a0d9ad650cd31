/*
 * Pretty-prints a JSON string one character at a time. It adds a line break and an indent after
 * opening brackets and commas, and before closing brackets. It also adds a space after colons.
 * Characters inside string literals are copied unchanged. A local ForEach extension writes the
 * indent strings.
 */
using System.Linq;
using System.Text;
public class CPrettyJSON
{
    private const string INDENT_STRING = "    ";   
    public static string FormatJson(string str)
    {
        var indent = 0;
        // True while the scan is inside a string literal. Brackets, commas and colons inside
        // strings must not be formatted.
        var quoted = false;
        var sb = new StringBuilder();
        for (var i = 0; i < str.Length; i++)
        {
            var ch = str[i];
            switch (ch)
            {
                case '{':
                case '[':
                    sb.Append(ch);
                    if (!quoted)
                    {
                        sb.AppendLine();
                        // The indent level goes up before the new line is padded. The closing case
                        // lowers it first. Brackets must be balanced, because a level below zero
                        // gives Enumerable.Range a negative count, and it throws.
                        Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;
                case '}':
                case ']':
                    if (!quoted)
                    {
                        sb.AppendLine();
                        Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    sb.Append(ch);
                    break;
                case '"':
                    sb.Append(ch);
                    var escaped = false;
                    var index = i;
                    // Counts the backslashes just before the quote. An odd count means the quote
                    // is escaped: one backslash escapes it, but two leave it as a real delimiter.
                    while (index > 0 && str[--index] == '\\')
                        escaped = !escaped;
                    if (!escaped)
                        quoted = !quoted;
                    break;
                case ',':
                    sb.Append(ch);
                    if (!quoted)
                    {
                        sb.AppendLine();
                        Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;
                case ':':
                    sb.Append(ch);
                    if (!quoted)
                        sb.Append(" ");
                    break;
                default:
                    // Whitespace already in the input is copied as it is, so JSON that is already
                    // indented gets extra blank space.
                    sb.Append(ch);
                    break;
            }
        }
        return sb.ToString();
    }
}

internal static class Extensions
{
    /// <summary>
    /// Runs the action on each element in order.
    /// </summary>
    public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> ie, System.Action<T> action)
    {
        foreach (var i in ie)
        {
            action(i);
        }
    }
}
