/*
 * Discovers devices on the local network with an SSDP M-SEARCH and collects their IPv4 addresses.
 * Initialize sets the search target and MX seconds, which FindDevices formats into the request, so
 * it is expected to run first. FindDevices sends one multicast datagram and then blocks. Meanwhile
 * OnSocketSendEventCompleted switches the same SocketAsyncEventArgs to receiving and keeps
 * re-arming it. A timer closes the socket after MX + 1 seconds, which ends both the receive chain
 * and the wait. Each 200 OK reply is parsed into headers, and the address in its location header
 * is added once to IPList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NextMGP800TL.JSONEntitys.OutType;
using NextMGP800TL.PrinterException;

namespace NextMGP800TL
{
    public class UPnPDevDiscovery
    {
        /// <summary>
        /// Placeholders: {0} and {1} are the multicast host and port, {2} the MX wait in seconds,
        /// and {3} the ST search target.
        /// </summary>
        private const string searchRequest = "M-SEARCH * HTTP/1.1\r\n" +
                                            "HOST: {0}:{1}\r\n" +
                                            "ST: {3}\r\n" +
                                            "MAN:\"ssdp:discover\"\r\n" +
                                            "MX: {2}\r\n\r\n";

        private const string multicastIP = "239.255.255.250";
        private const int multicastPort = 1900;
        private const int unicastPort = 1901;
        private const int MaxResultSize = 8096;
        private const string DefaultDeviceType = "upnp:rootdevice";

        private string deviceType;
        private int searchTimeOut;

        /// <summary>
        /// Never cleared, so repeated FindDevices calls on one instance accumulate addresses.
        /// </summary>
        List<string> ipList = new List<string>();

        public List<string> IPList { get { return ipList; } }

        /// <summary>
        /// A null or empty deviceType falls back to upnp:rootdevice; searchTimeOut is in seconds
        /// and serves both as MX and as the timer's base.
        /// </summary>
        public void Initialize(string deviceType, int searchTimeOut)
        {
            this.searchTimeOut = searchTimeOut;

            if (string.IsNullOrEmpty(deviceType))
                this.deviceType = DefaultDeviceType;
            else
                this.deviceType = deviceType;
        }

        System.Net.Sockets.Socket socket;
        System.Threading.Timer timer;
        int sendCount;
        System.Net.Sockets.SocketAsyncEventArgs sendEvent;
        bool socketClosed = false;
        public void FindDevices()
        {
            string data = String.Format(searchRequest, multicastIP, multicastPort, searchTimeOut, deviceType);
            socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            socket.SendBufferSize = dataBytes.Length;

            sendEvent = new System.Net.Sockets.SocketAsyncEventArgs();
            sendEvent.RemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(multicastIP), multicastPort);
            sendEvent.SetBuffer(dataBytes, 0, dataBytes.Length);
            sendEvent.Completed += new EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnSocketSendEventCompleted);

            System.Threading.TimerCallback timercallback = new TimerCallback(state =>
            {
                socketClosed = true;
                socket.Close();
            });
            // Due after searchTimeOut + 1 seconds, so 3 gives 4 seconds, one past the MX window
            // for late replies; the callback sets socketClosed before closing so the handler stops
            // re-arming.
            timer = new System.Threading.Timer(timercallback, null, TimeSpan.FromSeconds(this.searchTimeOut + 1), new TimeSpan(-1));

            // One send only; when the handler brings sendCount to zero, the exchange turns to
            // receiving.
            sendCount = 1;
            socketClosed = false;
            // SendToAsync returns false when it finished synchronously; Completed is then not
            // raised, so the handler is called directly, and the same pattern recurs for every
            // later send and receive.
            if (!socket.SendToAsync(sendEvent))
                OnSocketSendEventCompleted(socket, sendEvent);

            // Blocks the calling thread, polling every 200 ms, until the timer has closed the
            // socket; the results are then in IPList.
            while (!socketClosed)
                System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// Handles both phases on one SocketAsyncEventArgs, branching on LastOperation. Any socket
        /// error, including the aborted receive when the timer closes the socket, ends the chain
        /// through AddDevice(null), which adds nothing.
        /// </summary>
        void OnSocketSendEventCompleted(object sender, System.Net.Sockets.SocketAsyncEventArgs e)
        {
            if (e.SocketError != System.Net.Sockets.SocketError.Success)
            {
                AddDevice(null);
                return;
            }

            string bufferText = System.Text.Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);


            if (e.LastOperation == System.Net.Sockets.SocketAsyncOperation.SendTo)
            {
                if (--sendCount > 0)
                {
                    if (!socketClosed && !socket.SendToAsync(e))
                        OnSocketSendEventCompleted(sender, e);
                }
                else
                {
                    // Reuses the args for receiving: an any-address endpoint accepts replies from
                    // every sender into a fresh MaxResultSize buffer.
                    e.RemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                    socket.ReceiveBufferSize = MaxResultSize;
                    Byte[] ReceiveBytes = new byte[MaxResultSize];
                    e.SetBuffer(ReceiveBytes, 0, MaxResultSize);
                    if (!socket.ReceiveFromAsync(e))
                        OnSocketSendEventCompleted(sender, e);
                }
            }
            else if (e.LastOperation == System.Net.Sockets.SocketAsyncOperation.ReceiveFrom)
            {
                string response = System.Text.Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);

                // Tests bufferText, which is decoded from the same buffer bytes as response, so the two are
                // equal. Replies other than 200 OK are skipped but receiving continues.
                if (bufferText.StartsWith("HTTP/1.1 200 OK", StringComparison.InvariantCultureIgnoreCase))
                    AddDevice(response);
                try
                {
                    if (!socketClosed && !socket.ReceiveFromAsync(e))
                        OnSocketSendEventCompleted(sender, e);
                }
                catch (ObjectDisposedException)
                {
                    // The timer closed the socket after the check: the search is over.
                }
            }
        }

        /// <summary>
        /// Skips null or unparsable responses and replies without a location header; an address
        /// already in the list is not added again.
        /// </summary>
        private void AddDevice(string response)
        {
            var dict = response != null ? ParseSSDPResponse(response) : null;
            if (dict != null && dict.ContainsKey("location"))
            {
                // Takes the first dotted quad in the location value; a reply with no location key
                // is skipped.
                var ip = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b").Match(dict["location"]).ToString();
                if (!ipList.Contains(ip))
                {
                    IPList.Add(ip);
                }
            }
        }

        /// <summary>
        /// Returns null unless the status line is exactly HTTP/1.1 200 OK, case-sensitively, even
        /// though the caller's check ignores case. Each header line splits at its first colon and
        /// the name is lowercased, so ST: upnp:rootdevice gives key st and value upnp:rootdevice. A
        /// later duplicate name overwrites the earlier one. A line with no colon or a leading colon
        /// discards the whole reply.
        /// </summary>
        Dictionary<string, string> ParseSSDPResponse(string response)
        {
            StringReader sr = new StringReader(response);
            string line = sr.ReadLine();

            if (line != @"HTTP/1.1 200 OK")
                return null;

            Dictionary<string, string> dict = new Dictionary<string, string>();

            while ((line = sr.ReadLine()) != null)
            {
                // Blank lines, such as the one ending the header block, are skipped rather than
                // ending the parse.
                if (line == "")
                    continue;

                int colonIndex = line.IndexOf(':');
                if (colonIndex < 1)
                    return null;

                string name = line.Substring(0, colonIndex).Trim();
                string value = line.Substring(colonIndex + 1).Trim();

                if (string.IsNullOrEmpty(name))
                    return null;

                dict[name.ToLowerInvariant()] = value;
            }

            return dict;
        }
    }
}
