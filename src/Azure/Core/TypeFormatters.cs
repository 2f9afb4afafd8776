#nullable enable

namespace Azure.Core
{
    /// <summary>
    /// Provides string formatting for common value types.
    /// </summary>
    internal class TypeFormatters
    {
        /// <summary>
        /// Format string for string-formatting numeric values.
        /// </summary>
        public static string DefaultNumberFormat { get; } = "G";
    }
}
