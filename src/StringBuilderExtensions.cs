using System.Text;

internal static class StringBuilderExtensions
{
    /// <summary>
    /// StringBuilder に Clear メソッドを追加したものになります
    /// </summary>
    public static void Clear(this StringBuilder stringBuilder)
    {
        // Setting Length to 0 empties the builder but keeps its allocated capacity.
        stringBuilder.Length = 0;
    }
}
