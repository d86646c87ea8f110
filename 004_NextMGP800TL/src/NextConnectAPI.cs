/*
 * Sends GET, POST and tunnelled PATCH requests to a device over plain HTTP with Digest
 * authentication. NewAutorizationRequest builds every request. For a user with no cached session
 * it probes /cgi/state, and a 401 there supplies realm, nonce, qop and opaque for a new
 * SessionData. Later requests reuse that session, raising its nonce count each time. On a 401, the
 * public verbs drop the cached session and retry, which fetches a fresh challenge. Sessions live
 * in a static dictionary keyed by user name and shared by every instance, whatever its host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace NextMGP800TL
{
    /// <summary>
    /// Digest state for one user taken from the server challenge; Nc counts the headers built with
    /// the current nonce.
    /// </summary>
    internal class SessionData
    {
        public string User { get; set; }
        public string Password { get; set; }
        public string Realm { get; set; }
        public string Nonce { get; set; }
        public string Qop { get; set; }
        public string Cnonce { get; set; }
        public string Opaque { get; set; }
        public int Nc { get; set; }
        public SessionData() { }
    }



    public class NextConnectAPI
    {
        /// <summary>
        /// Static, so two instances with the same user name share one entry even when they target
        /// different hosts.
        /// </summary>
        static readonly Dictionary<string, SessionData> _sessions = new Dictionary<string, SessionData>();
        private readonly String _host;
        private String _user;
        private String _password;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        /// <summary>
        /// Milliseconds; stays 15000 unless the four-argument constructor sets it from seconds.
        /// </summary>
        private int _timeout = 15000;
        /// <summary>
        /// Retries allowed after the first 401: calls run with count 0 through 4, so a request gets
        /// up to five attempts before the 401 is rethrown.
        /// </summary>
        private int _reGetCount = 3;

        public NextConnectAPI(String host, String user, String password,int timeOut)
        {
            _host = "http://"+ host;
            _user = user;
            _password = password;
            _timeout = timeOut * 1000;
        }
        /// <summary>
        /// Starts with empty credentials, which Registration can set later; the timeout stays at
        /// its default.
        /// </summary>
        public NextConnectAPI(String host)
        {
            _host = "http://"+host;
            _user = "";
            _password = "";
        }
        /// <summary>
        /// Changes only the credentials; a session cached under the previous user name stays in the
        /// static dictionary.
        /// </summary>
        public void Registration(String user, String password)
        {
            _user = user;
            _password = password;
        }
        /// <summary>
        /// Returns the MD5 of the input's ASCII bytes as 32 lowercase hex digits; non-ASCII
        /// characters become '?' before hashing.
        /// </summary>
        private String CalculateMd5Hash(String input)
        {
            // step 1, calculate MD5 hash from input
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            foreach (byte t in hash)
            {
                sb.Append(t.ToString("x2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the quoted value after varName=, so realm="x" gives x; throws
        /// ApplicationException when the header has no such quoted value.
        /// </summary>
        private String GrabHeaderVar(String varName, String header)
        {
            Regex regHeader = new Regex(varName + "=\"([^\"]*)\"");
            Match matchHeader = regHeader.Match(header);
            if (matchHeader.Success)
                return matchHeader.Groups[1].Value;
            throw new ApplicationException("Header " + varName + " not found");
        }
        /// <summary>
        /// Nc is incremented before hashing, so the first header for a session carries nc=00000001,
        /// and the same value goes into both the hash and the header. HA1 hashes this instance's
        /// user and password, not those stored in the session. The response is
        /// MD5(HA1:nonce:nc:cnonce:qop:HA2), with HA2 = MD5(method:dir).
        /// </summary>
        private String GetDigestHeader(String dir, String method, SessionData currentSession)
        {
            currentSession.Nc = currentSession.Nc + 1;

            var ha1 = CalculateMd5Hash(_user + ":" + currentSession.Realm + ":" + _password);
            var ha2 = CalculateMd5Hash(method + ":" + dir);
            var digestResponse =
                CalculateMd5Hash($"{ha1}:{currentSession.Nonce}:{currentSession.Nc:00000000}:{currentSession.Cnonce}:{currentSession.Qop}:{ha2}");



            return $"Digest username={_user}, realm={currentSession.Realm}, nonce={currentSession.Nonce}, uri={dir}, algorithm=MD5, response={digestResponse},opaque = {currentSession.Opaque}, qop={currentSession.Qop}, nc={currentSession.Nc:00000000}, cnonce={currentSession.Cnonce}";
        }
        /// <summary>
        /// dir is appended to the host and is also the uri hashed into the digest.
        /// </summary>
        private HttpWebRequest NewAutorizationRequest(String dir, String method)
        {
            Uri urihost = new Uri(_host + dir);
            // With no session for this user, a request to /cgi/state decides whether
            // authentication is needed at all.
            if (!_sessions.ContainsKey(_user))
            {
                HttpWebRequest probeRequest = (HttpWebRequest)WebRequest.Create(_host + "/cgi/state");
                probeRequest.Timeout = _timeout;
                try
                {
                    using (var response = (HttpWebResponse)probeRequest.GetResponse())
                    {
                        // The device answered without a challenge, so a plain request is returned
                        // with the default GET method and timeout and no Authorization header.
                        new StreamReader(response.GetResponseStream()).ReadToEnd();
                        return (HttpWebRequest)WebRequest.Create(urihost);
                    }
                }
                catch (WebException e)
                {
                    // Only a 401 that carries a response is handled; any other failure reaches the
                    // caller.
                    if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                        throw;

                    // A header lacking realm, nonce, qop or opaque throws from GrabHeaderVar
                    // before any session is stored.
                    var hdr = e.Response.Headers["WWW-Authenticate"];
                    // Nc starts at 0 so the first header sends 00000001; Next excludes its upper
                    // bound, giving a cnonce from 123400 to 9999998.
                    var sessionData = new SessionData
                    {
                        Realm = GrabHeaderVar("realm", hdr),
                        Nonce = GrabHeaderVar("nonce", hdr),
                        Qop = GrabHeaderVar("qop", hdr),
                        Opaque = GrabHeaderVar("opaque", hdr),
                        Nc = 0,
                        Cnonce = new Random().Next(123400, 9999999).ToString(),
                        User = _user,
                        Password = _password
                    };
                    // Dictionary.Add throws ArgumentException if this user name is already stored.
                    _sessions.Add(_user, sessionData);




                    var request = (HttpWebRequest)WebRequest.Create(urihost);
                    request.Method = method;
                    request.Timeout = _timeout;
                    request.Headers.Add("Authorization", GetDigestHeader(dir, method, sessionData));
                    return request;
                }
            }
            else
            {
                // With a cached session there is no probe; the header is built straight from the
                // stored challenge.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urihost);
                request.Method = method;
                request.Timeout = _timeout;
                request.Headers.Add("Authorization", GetDigestHeader(dir, method, _sessions[_user]));
                return request;
            }
        }
        public String GET(String dir, int count = 0)
        {
            try
            {
                var response = (HttpWebResponse)NewAutorizationRequest(dir, "GET").GetResponse();
                using (var responseReader = new StreamReader(response.GetResponseStream()))
                {
                    return responseReader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                // A 401 means the cached nonce was rejected, so the session is dropped and the
                // next attempt probes for a new challenge.
                if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                    throw;

                _sessions.Remove(_user);
                // The call with count 4 is the last attempt; a fifth 401 is rethrown.
                if (count > _reGetCount)
                {
                    throw;
                }
                return GET(dir, count + 1);
            }
        }
        /// <summary>
        /// Returns the open response stream; the caller owns it and is responsible for disposing
        /// it.
        /// </summary>
        public Stream GETSTREAM(String dir, int count = 0)
        {
            try
            {
                var response = (HttpWebResponse)NewAutorizationRequest(dir, "GET").GetResponse();

                return response.GetResponseStream();
            }
            catch (WebException e)
            {
                if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                    throw;
                _sessions.Remove(_user);
                if (count > _reGetCount)
                {
                    throw;
                }
                return GETSTREAM(dir, count + 1);
            }
        }
        /// <summary>
        /// The string is written through a StreamWriter with its default UTF-8 encoding, over
        /// HTTP/1.0.
        /// </summary>
        public String POST(String dir, String content, int count = 0)
        {
            try
            {
                HttpWebRequest request = NewAutorizationRequest(dir, "POST");
                // Method is set here because the probe-success path returns a request still set to
                // GET; the digest, if any, was already computed for POST.
                request.Method = "POST";
                request.ProtocolVersion = HttpVersion.Version10;
                using (var postStream = new StreamWriter(request.GetRequestStream()))
                {
                    postStream.Write(content);
                }
                //  Получаем ответ.
                using (var responseReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    return responseReader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                    throw;
                _sessions.Remove(_user);
                if (count > _reGetCount)
                {
                    throw;
                }
                return POST(dir, content, count + 1);
            }
        }
        /// <summary>
        /// Sends no credentials and returns null on any WebException, including timeouts and 401
        /// replies.
        /// </summary>
        public string GetUnautorization(String dir)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(_host + dir));
            request.Timeout = _timeout;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
        /// <summary>
        /// Uploads raw bytes labelled image/bmp with an exact ContentLength and no 100-continue
        /// handshake; a 401 is retried as in the string overload.
        /// </summary>
        public string POST(String dir, Byte[] content, int count = 0)
        {
            try
            {
                HttpWebRequest request = NewAutorizationRequest(dir, "POST");
                request.Method = "POST";
                request.ServicePoint.Expect100Continue = false;
                request.ContentType = "image/bmp";
                request.Headers.Add("UA-CPU", "x86");
                request.ContentLength = content.Length;


                //  Получаем ответ.
                request.GetRequestStream().Write(content, 0, content.Length);
                using (var responseReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    return responseReader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                    throw;
                _sessions.Remove(_user);
                if (count > _reGetCount)
                {
                    throw;
                }
                return POST(dir, content, count + 1);
            }
        }
        /// <summary>
        /// PATCH is sent as POST with X-HTTP-Method-Override, so the digest is computed for POST,
        /// matching the method actually sent.
        /// </summary>
        public String PATCH(String dir, String content, int count = 0)
        {
            try
            {
                HttpWebRequest request = NewAutorizationRequest(dir, "POST");
                request.Method = "POST";
                request.Headers.Add("X-HTTP-Method-Override", "PATCH");
                request.ProtocolVersion = HttpVersion.Version10;
                using (var postStream = new StreamWriter(request.GetRequestStream()))
                {
                    postStream.Write(content);
                }
                //  Получаем ответ.
                using (var responseReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    return responseReader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null || ((HttpWebResponse)e.Response).StatusCode != HttpStatusCode.Unauthorized)
                    throw;
                _sessions.Remove(_user);
                if (count > _reGetCount)
                {
                    throw;
                }
                return PATCH(dir, content, count + 1);
            }
        }
    }
}
