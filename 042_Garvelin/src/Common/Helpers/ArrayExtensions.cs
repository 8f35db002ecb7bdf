/*
 * Returns a new array one shorter than source, holding every element but the one at index, in
 * order; an index out of range overruns the copy and throws.
 */
namespace Garvelin.Common.Helpers {
    public static class ArrayExtensions {
        public static T[] RemoveAt<T>(this T[] source, int index) { 
            T[] dest = new T[source.Length - 1];
            int i = 0, j = 0;
            while (i < source.Length) {
                if (i != index) {
                    dest[j] = source[i];
                    j++;
                }
                i++;
            }
            return dest;
        }
    }
}
