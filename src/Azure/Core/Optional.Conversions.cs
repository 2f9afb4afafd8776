using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Azure.Core
{
    /// <summary>
    /// Internal helper to perform Optional conversions in Azure.Core.
    /// </summary>
    internal static class Optional
    {
        /// <summary>
        /// Converts <see cref="Optional{T}"/> representing a value type to corresponding <see cref="System.Nullable{T}"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates",
            Justification = "ToNullable is Experimental and not intended for general use.")]
        public static T? ToNullable<T>(Optional<T> optional)
            where T : struct
        {
            // An unset Optional maps to null rather than default(T). For example, an unset
            // Optional<int> gives null, not 0.
            if (optional.HasValue)
            {
                return optional.Value;
            }

            return null;
        }

        /// <summary>
        /// SDK code generator sometimes produces <code>Optional&lt;T?&gt;</code>, which is inconvenient.
        /// This method is a nop to work around this problems by simplifying the type from
        /// <code>Optional&lt;T?&gt;</code> to <code>T?</code>.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates",
            Justification = "ToNullable is Experimental and not intended for general use.")]
        public static T? ToNullable<T>(Optional<T?> optional) where T : struct
        {
            // HasValue is not checked here. Both an unset Optional and one set to null give null,
            // so callers cannot tell them apart afterwards.
            return optional.Value;
        }
    }
}
