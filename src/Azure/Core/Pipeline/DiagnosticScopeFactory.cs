using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

#nullable enable

namespace Azure.Core.Pipeline
{
    /// <summary>
    /// Provides methods for constructing <see cref="DiagnosticScope"/>.
    /// </summary>
    internal class DiagnosticScopeFactory
    {
        // Keep a static copy of the DiagnosticListener.  In .NET Framework, DiagnosticSource.IsEnabled can return false
        // even when there are listeners if no Activity has been started.  Although this behavior has been fixed in
        // .NET Core (see https://github.com/dotnet/corefx/pull/40868), this package still targets netstandard2.0,
        // for which this fix doesn't apply.
        // see https://github.com/Azure/azure-sdk-for-net/issues/12529 for more context.
        private static Dictionary<string, DiagnosticListener>? _listeners;

        private readonly string _resourceProviderNamespace;
        /// <summary>
        /// Stays null when activity is disabled. Only the enabled path assigns it.
        /// </summary>
        private readonly DiagnosticListener _source;

        /// <summary>
        /// Creates an instance of the <see cref="DiagnosticScopeFactory"/> class.
        /// </summary>
        /// <param name="clientNamespace">ClientOptions.Diagnostics.Namespace</param>
        /// <param name="resourceProviderNamespace">ClientOptions.Diagnostics.ResourceProviderNamespace</param>
        /// <param name="isActivityEnabled">Enables generating an <see cref="Activity"/> for each <see cref="DiagnosticScope"/>.</param>
        public DiagnosticScopeFactory(string clientNamespace, string resourceProviderNamespace, bool isActivityEnabled)
        {
            _resourceProviderNamespace = resourceProviderNamespace;
            IsActivityEnabled = isActivityEnabled;

            if (IsActivityEnabled)
            {
                // The dictionary is static and shared by every factory. It is created lazily once,
                // and all reads and writes go under its lock because Dictionary is not
                // thread-safe.
                var listeners = LazyInitializer.EnsureInitialized(ref _listeners);
                lock (listeners)
                {
                    // Factories with the same client namespace reuse one listener, so each
                    // namespace has at most one DiagnosticListener per process.
                    if (!listeners.TryGetValue(clientNamespace, out _source!))
                    {
                        _source = new DiagnosticListener(clientNamespace);
                        listeners[clientNamespace] = _source;
                    }
                }
            }
        }

        public bool IsActivityEnabled { get; }
    }
}
