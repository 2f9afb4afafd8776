using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#nullable enable

namespace Azure.Core
{
    /// <summary>
    /// Extensions methods for <see cref="RequestUriBuilder"/>.
    /// </summary>
    internal static class RequestUriBuilderExtensions
    {
        /// <summary>
        /// Add a query parameter to a request URI.
        /// </summary>
        /// <param name="builder">The <see cref="RequestUriBuilder"/> for adding the query parameter.</param>
        /// <param name="name">Name of the query parameter.</param>
        /// <param name="value">Value of the query parameter.</param>
        /// <param name="escape">If true, escape the query parameter name and value. If false, do not escape the query
        /// parameter name and value.  If the <see cref="RequestUriBuilder"/> does not support <code>escape=true</code>
        /// such as <see cref="RawRequestUriBuilder"/>, this parameter must be false.</param>
        public static void AppendQuery(this RequestUriBuilder builder, string name, float value, bool escape = true)
            => builder.AppendQuery(name, value.ToString(TypeFormatters.DefaultNumberFormat, CultureInfo.InvariantCulture), escape);

        /// <summary>
        /// Add a query parameter to a request URI.
        /// </summary>
        /// <param name="builder">The <see cref="RequestUriBuilder"/> for adding the query parameter.</param>
        /// <param name="name">Name of the query parameter.</param>
        /// <param name="value">Value of the query parameter.</param>
        /// <param name="escape">If true, escape the query parameter name and value. If false, do not escape the query
        /// parameter name and value.  If the <see cref="RequestUriBuilder"/> does not support <code>escape=true</code>
        /// such as <see cref="RawRequestUriBuilder"/>, this parameter must be false.</param>
        public static void AppendQuery(this RequestUriBuilder builder, string name, double value, bool escape = true)
            => builder.AppendQuery(name, value.ToString(TypeFormatters.DefaultNumberFormat, CultureInfo.InvariantCulture), escape);

        /// <summary>
        /// Add a query parameter to a request URI.
        /// </summary>
        /// <param name="builder">The <see cref="RequestUriBuilder"/> for adding the query parameter.</param>
        /// <param name="name">Name of the query parameter.</param>
        /// <param name="value">Value of the query parameter.</param>
        /// <param name="escape">If true, escape the query parameter name and value. If false, do not escape the query
        /// parameter name and value.  If the <see cref="RequestUriBuilder"/> does not support <code>escape=true</code>
        /// such as <see cref="RawRequestUriBuilder"/>, this parameter must be false.</param>
        public static void AppendQuery(this RequestUriBuilder builder, string name, int value, bool escape = true)
            => builder.AppendQuery(name, value.ToString(TypeFormatters.DefaultNumberFormat, CultureInfo.InvariantCulture), escape);
    }
}
