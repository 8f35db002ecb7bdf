namespace Garvelin.Common {
    public static class BooleanExtensions {
        /// <summary>
        /// This extension method returns the bool value as a Yes or No string
        /// </summary>

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string ToYesNoString (this bool value)
        {
            // Returns fixed English text: true gives "Yes" and false gives "No".
            return value ? "Yes" : "No";
        }
    }
}
