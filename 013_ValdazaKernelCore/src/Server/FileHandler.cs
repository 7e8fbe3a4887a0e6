/*
 * Serves one file per HTTP request, either from disk or from the embedded resources of an assembly
 * loaded by name, depending on the "mode" query value. ProcessRequest opens the stream, passes it
 * to _copyToOutput and then ends the response; _copyToOutput clears the response, sets 404 when
 * there is no stream, or sets the content type and copies the bytes.
 */
namespace Valdaza.Kernel.Core.Server
{
    using System.IO;
    using System.Reflection;
    using System.Web;
    using Valdera.Kernel.Web.Mail;

    /// <summary>Valdaza FileHandler, used to loads resources.</summary>
    public class FileHandler : IHttpHandler
    {
        /// <summary>
        /// True since <code>FileHandler</code> is reentrant.
        /// </summary>
        public bool IsReusable
        {
            // The handler keeps no instance fields, so one instance can serve many requests.
            get { return true; }
        }

        /// <summary>
        /// Handle file request
        /// </summary>
        /// <param name="context">httpContext</param>
        public void ProcessRequest(HttpContext context)
        {
            var valdazaFileNames = Assembly.Load("Valdaza.Kernel.Aspx");
            var fileName = context.Request.QueryString["path"];
            var accesMode = context.Request.QueryString["mode"];
            // The mode value may carry a trailing query part, so "mapped?x=1" is cut back to
            // "mapped".
            var mid = accesMode.IndexOf('?');

            if (mid >= 0) accesMode = accesMode.Substring(0, mid);

            // MAPPED RESOURCES
            if (accesMode.Equals("mapped"))
            {
                // A missing file gives a null stream, which using accepts and _copyToOutput turns
                // into a 404.
                using (var inFile = File.Exists(fileName) ? new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : null)
                {
                    _copyToOutput(fileName, context.Response, inFile);
                }
            }
            else if (accesMode.Equals("ressource"))
            {
                // GetManifestResourceStream returns null when no resource has this name, which
                // leads to the same 404.
                using (var inFile = valdazaFileNames.GetManifestResourceStream(fileName))
                {
                    _copyToOutput(fileName, context.Response, inFile);
                }
            }
            
            // Any other mode reaches here with the response left as it was.
            context.Response.End();
        }

        /// <summary>
        /// Copy to output
        /// </summary>
        /// <param name="path">the path</param>
        /// <param name="response">response to write on.</param>
        /// <param name="inFile">input stream to copy.</param>
        private void _copyToOutput(string path, HttpResponse response, Stream inFile)
        {
            const int bufferSize = 64 * 1024;
            int count;
            var max = 0;
            var buffer = new byte[bufferSize];
            
            response.Clear();
            
            if (inFile == null)
            {
                response.StatusCode = 404;
                return;
            }

            // When this returns null, the response keeps its default content type.
            var contentType = UbiMailHelper.GetTypeFromExtension(path, null);
            if (contentType != null)
            {
                response.ContentType = contentType;
            }

            using (var reader = new BinaryReader(inFile))
            {
                using (var writer = new BinaryWriter(response.OutputStream))
                {
                    // Read returns 0 at the end of the stream. A 100 KB file is copied as 65536
                    // bytes and then 36864 bytes.
                    while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, count);
                        max += count;
                    }
                }
            }
        }
    }
}
