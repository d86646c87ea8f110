// Stand-in for the Next MGP 800TL printer's SSDP side: answers an M-SEARCH to 239.255.255.250:1900 (joined on
// 127.0.0.1) for ssdp:all, upnp:rootdevice or its own device type with "HTTP/1.1 200 OK" and a LOCATION holding its
// own address. Run it only inside a network namespace of its own (see README).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NextPrinter
{
    public class SsdpResponder
    {
        private readonly string _address;
        private readonly int _httpPort;
        private readonly string _deviceType;
        private readonly string _uuid = Guid.NewGuid().ToString();

        public SsdpResponder(string address, int httpPort, string deviceType)
        {
            _address = address;
            _httpPort = httpPort;
            _deviceType = deviceType ?? "urn:schemas-upnp-org:device:Printer:1";
        }

        public void Run()
        {
            using (var udp = new UdpClient())
            {
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, 1900));
                udp.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), IPAddress.Loopback);
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var target = SearchTarget(Encoding.UTF8.GetString(udp.Receive(ref from)));
                    if (target != "ssdp:all" && target != "upnp:rootdevice" && target != _deviceType)
                        continue;
                    var reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\n"
                        + $"LOCATION: http://{_address}:{_httpPort}/desc.xml\r\nST: {target}\r\nUSN: uuid:{_uuid}::{target}\r\n\r\n");
                    udp.Send(reply, reply.Length, from);
                }
            }
        }

        /// <summary>The ST of an M-SEARCH with MAN "ssdp:discover" (quoted, ST not) whose headers end with a blank line;
        /// null for anything else.</summary>
        private static string SearchTarget(string request)
        {
            var reader = new StringReader(request);
            if (reader.ReadLine() != "M-SEARCH * HTTP/1.1")
                return null;
            string line, target = null, man = null;
            while ((line = reader.ReadLine()) != null && line != "")
            {
                var p = line.IndexOf(':');
                if (p < 1)
                    continue;
                var name = line.Substring(0, p).Trim().ToUpperInvariant();
                var value = line.Substring(p + 1).Trim();
                if (name == "ST")
                    target = value;
                else if (name == "MAN")
                    man = value;
            }
            return man == "\"ssdp:discover\"" && line == "" ? target : null;
        }
    }
}
