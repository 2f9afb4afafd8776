/*
 * Builds RequestFailedException objects from failed responses. Both methods read the response body
 * as text when there is one and pass it, with the response, to Crear, which formats the message.
 * The constructor gives the base factory the options type's namespace and its distributed-tracing
 * flag.
 */
using System.IO;
using System.Threading.Tasks;

#nullable enable

namespace Azure.Core.Pipeline
{
    /// <summary>
    /// Turns a failed response into a <see cref="RequestFailedException"/> with its status and text.
    /// </summary>
    internal class ClientDiagnostics : DiagnosticScopeFactory
    {
        public ClientDiagnostics(ClientOptions options)
            : base(options.GetType().Namespace!, null!, options.Diagnostics.IsDistributedTracingEnabled)
        {
        }

        public RequestFailedException CreateRequestFailedException(Response response)
        {
            string? contenido = null;
            if (response.ContentStream != null)
                contenido = new StreamReader(response.ContentStream).ReadToEnd();
            return Crear(response, contenido);
        }

        public async ValueTask<RequestFailedException> CreateRequestFailedExceptionAsync(Response response)
        {
            string? contenido = null;
            if (response.ContentStream != null)
                contenido = await new StreamReader(response.ContentStream).ReadToEndAsync().ConfigureAwait(false);
            return Crear(response, contenido);
        }

        /// <summary>
        /// For status 404, reason Not Found and body {}, the message is Service request failed.,
        /// then Status: 404 (Not Found), an empty line, Content: and {}. A null body leaves the
        /// last line empty.
        /// </summary>
        private static RequestFailedException Crear(Response response, string? contenido) =>
            new RequestFailedException(response.Status, $"Service request failed.{System.Environment.NewLine}Status: {response.Status} ({response.ReasonPhrase}){System.Environment.NewLine}{System.Environment.NewLine}Content:{System.Environment.NewLine}{contenido}");
    }
}
