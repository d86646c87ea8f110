// Stand-in for the Next MGP 800TL printer's HTTP API on 127.0.0.1: asks for HTTP Digest (MD5, qop=auth), checks
// every Authorization header against its user and password, keeps what POST and PATCH send to a path and gives it
// back on GET, and takes a BMP upload (image/bmp), reporting its size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NextPrinter
{
    public class PrinterHttpServer
    {
        private const string Realm = "NextPrinter";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _user;
        private readonly string _password;
        private readonly string _opaque = NewToken();
        /// <summary>Issued nonces and the last nonce count seen with each.</summary>
        private readonly Dictionary<string, int> _nonces = new Dictionary<string, int>();
        private readonly Dictionary<string, string> _store = new Dictionary<string, string>();

        public PrinterHttpServer(int port, string user, string password)
        {
            _user = user;
            _password = password;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Serve(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }

        private void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (!Authorized(request))
            {
                var nonce = NewToken();
                lock (_nonces)
                    _nonces[nonce] = 0;
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", $"Digest realm=\"{Realm}\", nonce=\"{nonce}\", qop=\"auth\", opaque=\"{_opaque}\"");
                response.ContentLength64 = 0;
                response.Close();
                return;
            }
            var method = request.Headers["X-HTTP-Method-Override"] ?? request.HttpMethod;
            var path = request.Url.AbsolutePath;
            string answer;
            lock (_store)
            {
                if (method == "GET" && path == "/cgi/state")
                    answer = new JObject(new JProperty("paths", new JArray(_store.Keys.OrderBy(k => k)))).ToString(Formatting.None);
                else if (method == "GET")
                    _store.TryGetValue(path, out answer);
                else if (method == "POST" && request.ContentType == "image/bmp")
                    answer = DescribeBitmap(ReadBytes(request));
                else if (method == "POST")
                    answer = _store[path] = ReadText(request);
                else if (method == "PATCH" && _store.ContainsKey(path))
                {
                    var stored = JObject.Parse(_store[path]);
                    stored.Merge(JObject.Parse(ReadText(request)));
                    answer = _store[path] = stored.ToString(Formatting.None);
                }
                else
                    answer = null;
            }
            if (answer == null)
            {
                response.StatusCode = 404;
                response.ContentLength64 = 0;
                response.Close();
                return;
            }
            var body = new UTF8Encoding(false).GetBytes(answer);
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>
        /// Checks the Digest response MD5(MD5(user:realm:password):nonce:nc:cnonce:qop:MD5(method:uri)), and that the
        /// user, realm, opaque and an issued nonce are the ones given, the uri is the one requested and nc grows.
        /// </summary>
        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
                return false;
            var fields = new Dictionary<string, string>();
            foreach (var part in header.Substring(7).Split(','))
            {
                var p = part.IndexOf('=');
                if (p > 0)
                    fields[part.Substring(0, p).Trim().ToLowerInvariant()] = part.Substring(p + 1).Trim().Trim('"');
            }
            string Field(string name) => fields.TryGetValue(name, out var value) ? value : "";
            if (Field("username") != _user || Field("realm") != Realm || Field("opaque") != _opaque
                || Field("qop") != "auth" || Field("uri") != request.RawUrl)
                return false;
            int nc;
            if (!int.TryParse(Field("nc"), System.Globalization.NumberStyles.HexNumber, null, out nc))
                return false;
            var ha1 = Md5($"{_user}:{Realm}:{_password}");
            var ha2 = Md5($"{request.HttpMethod}:{Field("uri")}");
            // Only qop=auth is accepted: RFC 2617 also lets a client answer with auth-int or with
            // no qop, and this stub turns both away with a 401.
            if (Field("response") != Md5($"{ha1}:{Field("nonce")}:{Field("nc")}:{Field("cnonce")}:auth:{ha2}"))
                return false;
            lock (_nonces)
            {
                // An unknown or reused nonce gets a plain 401 with a new nonce; the stale=true
                // flag that RFC 2617 defines for an outdated nonce is never sent.
                if (!_nonces.TryGetValue(Field("nonce"), out var last) || nc <= last)
                    return false;
                _nonces[Field("nonce")] = nc;
            }
            return true;
        }

        private static string DescribeBitmap(byte[] data)
        {
            if (data.Length < 26 || data[0] != 'B' || data[1] != 'M')
                return null;
            return new JObject(new JProperty("size", data.Length), new JProperty("width", BitConverter.ToInt32(data, 18)),
                new JProperty("height", BitConverter.ToInt32(data, 22))).ToString(Formatting.None);
        }

        private static byte[] ReadBytes(HttpListenerRequest request)
        {
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static string ReadText(HttpListenerRequest request)
        {
            return Encoding.UTF8.GetString(ReadBytes(request));
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
