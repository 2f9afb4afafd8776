using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Azure.Core
{
    /// <summary>
    /// Represents a request URI builder.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Paired with RequestUriBuilder.")]
    internal class RawRequestUriBuilder : RequestUriBuilder
    {
        /// <summary>
        /// Creates an instance of <see cref="RawRequestUriBuilder"/>.
        /// </summary>
        public RawRequestUriBuilder()
        {
        }
    }
}
