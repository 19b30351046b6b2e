/// <summary>
/// Copies length elements starting at offset into a new array.
/// </summary>
public static class Extensions
{
    public static T[] SubArray<T>(this T[] array, int offset, int length)
    {
        T[] result = new T[length];
        System.Array.Copy(array, offset, result, 0, length);
        return result;
    }
}
