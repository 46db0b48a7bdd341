// Stand-in for the Quarera document server that QuareraStorage lists a contract's files from: an
// HttpListener on this machine answering its three requests (log-on, file listing, log-off) from
// the files it holds, one folder per contract id, and handing out those files. Run alone:
//   mono QuareraServer.exe http://127.0.0.1:90/ FOLDER USER PASSWORD
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace QuareraServer
{
    public class QuareraServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly string folder;
        private readonly string user;
        private readonly string password;
        private string cookie;

        public QuareraServer(string prefix, string folder, string user, string password)
        {
            this.prefix = prefix;
            this.folder = folder;
            this.user = user;
            this.password = password;
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using (new QuareraServer(args[0], args[1], args[2], args[3]))
            {
                Console.WriteLine("Quarera stand-in on {0}; Enter stops it.", args[0]);
                Console.ReadLine();
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            var query = context.Request.QueryString;
            string[] segments = context.Request.Url.Segments;
            XElement answer = null;
            byte[] body = null;
            switch (segments.Last())
            {
                case "NmAndPssw":
                    // A wrong user or password gets an answer without COOKIE.
                    cookie = query["DOC_COTERET"] == user && query["DOC_PASSWORD"] == password ? Guid.NewGuid().ToString("N") : null;
                    answer = new XElement("QUARERA", cookie == null
                        ? new XElement("ERROR", "Wrong user or password")
                        : new XElement("COOKIE", "QuareraCookie=" + cookie));
                    break;
                case "dosearch":
                    if (cookie != null && context.Request.Cookies["QuareraCookie"]?.Value == cookie)
                        answer = Listing(query["DOC_T214"]);
                    else
                        context.Response.StatusCode = 401;
                    break;
                case "logoff":
                    cookie = null;
                    answer = new XElement("QUARERA", new XElement("QUARERA_LOGOFF", 1));
                    break;
                default:
                    // A file of the listing: .../files/{contract id}/{file name}
                    string file = segments.Length > 3 && segments[segments.Length - 3] == "files/"
                        ? Path.Combine(folder, segments[segments.Length - 2].TrimEnd('/'), Path.GetFileName(Uri.UnescapeDataString(segments.Last())))
                        : null;
                    if (file != null && File.Exists(file))
                        body = File.ReadAllBytes(file);
                    else
                        context.Response.StatusCode = 404;
                    break;
            }
            if (body == null)
            {
                body = Encoding.UTF8.GetBytes(answer?.ToString() ?? "");
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// One flat run of elements per file, DOC_DATE1 first, sizes in thousands of bytes, and a
        /// closing QUARERA_DATAINFO with the count.
        /// </summary>
        private XElement Listing(string contractId)
        {
            var listing = new XElement("QUARERA");
            var contractFolder = new DirectoryInfo(Path.Combine(folder, contractId ?? ""));
            FileInfo[] files = contractFolder.Exists ? contractFolder.GetFiles().OrderBy(f => f.Name).ToArray() : new FileInfo[0];
            foreach (var file in files)
            {
                listing.Add(new XElement("DOC_DATE1", file.LastWriteTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)),
                    new XElement("DOC_S109", user),
                    new XElement("DOC_VIRTUAL_TEXT", $"{prefix}files/{contractId}/{file.Name}"),
                    new XElement("DOC_ATTACH", Path.GetFileNameWithoutExtension(file.Name)),
                    new XElement("DOC_T30", (file.Length + 999) / 1000),
                    new XElement("DOC_T214", contractId));
            }
            listing.Add(new XElement("QUARERA_DATAINFO", files.Length));
            return listing;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
