/*
 * Frames UTF-8 text over a socket with a 4-byte big-endian length prefix, and pads text into
 * fixed-width receipt lines. ReadPacket reads the four prefix bytes, turns them into a length,
 * then reads exactly that many payload bytes. SendPaket does the reverse, building the prefix from
 * an eight-digit hex string. The static formatting helpers all take their line width from
 * TextRecieptInfoLenght.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ServerPosBcService
{
    public class MessageManager
    {
        /// <summary>
        /// Public, static and writable, so changing it alters the line width of every formatting
        /// helper at once.
        /// </summary>
        public static int TextRecieptInfoLenght = 40;

        public string ReadPacket(System.Net.Sockets.Socket socket)
        {
            var sizeBuffer = ReadData(socket, 4);
            // A first prefix byte of 80 hex or more parses to a negative number, which ReadData
            // rejects with InvalidDataException.
            var size = GetMessageSize(sizeBuffer);
            var dataBuffer = ReadData(socket, size);
            return Encoding.UTF8.GetString(dataBuffer);
        }

        private byte[] ReadData(Socket socket, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            using (var stream = new MemoryStream())
            {
                // The buffer is capped at 64 KiB and reused, so large payloads arrive over several
                // Receive calls. A length of 0 skips the loop and returns an empty array.
                var chunk = new byte[Math.Min(length, 65536)];
                var received = 0;
                while (received != length)
                {
                    var count = socket.Receive(chunk, 0, Math.Min(chunk.Length, length - received), SocketFlags.None);
                    // Receive returns 0 only when the peer has closed, so a short message fails
                    // instead of looping forever.
                    if (count == 0)
                    {
                        throw new SocketException((int)SocketError.ConnectionReset);
                    }
                    stream.Write(chunk, 0, count);
                    received += count;
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Joins the bytes as hex digits and parses the result, for example 00 00 01 2C gives
        /// "0000012C", which is 300.
        /// </summary>
        private int GetMessageSize(byte[] bytes)
        {
            var str = string.Empty;
            foreach (var b in bytes)
            {
                str += b.ToString("X2");
            }
            return Int32.Parse(str, NumberStyles.HexNumber);
        }

        public void SendPaket(Socket socket, string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            var data = new byte[bytes.Length + 4];
            Buffer.BlockCopy(SetMessageSize(bytes.Length), 0, data, 0, 4);
            Buffer.BlockCopy(bytes, 0, data, 4, bytes.Length);
            socket.Send(data, SocketFlags.None);
        }


        /// <summary>
        /// Splits the eight-digit hex form into four big-endian bytes, for example 300 gives
        /// "0000012C", which is 00 00 01 2C.
        /// </summary>
        private byte[] SetMessageSize(int size)
        {
            var bytes = new List<byte>();
            var str = size.ToString("X8");
            bytes.Add(byte.Parse(str.Substring(0, 2), NumberStyles.HexNumber));
            bytes.Add(byte.Parse(str.Substring(2, 2), NumberStyles.HexNumber));
            bytes.Add(byte.Parse(str.Substring(4, 2), NumberStyles.HexNumber));
            bytes.Add(byte.Parse(str.Substring(6, 2), NumberStyles.HexNumber));
            return bytes.ToArray();
        }


        /// <summary>
        /// Left-aligns leftText and right-aligns rightText on one line. For example, "Total" and
        /// "12.50" at width 40 give 5 + 30 spaces + 5. When the two texts are too long, leftText is
        /// cut so at least one space stays between them.
        /// </summary>
        public static string FormatText(string leftText, string rightText)
        {
            if (rightText.Length >= TextRecieptInfoLenght)
            {
                rightText = rightText.Substring(0, TextRecieptInfoLenght - 1);
            }

            if ((leftText.Length + rightText.Length) >= TextRecieptInfoLenght)
            {
                leftText = leftText.Substring(0, TextRecieptInfoLenght - rightText.Length - 1);
            }

            return leftText + new string(' ', TextRecieptInfoLenght - leftText.Length - rightText.Length) + rightText;
        }

        /// <summary>
        /// Centres str between fill characters, and any odd remainder goes to the right side. For
        /// example, "ABC" at width 40 gets 18 fill characters on the left and 19 on the right.
        /// </summary>
        public static string FormatTextCenter(string str, char symbolLine)
        {
            if (str.Length > TextRecieptInfoLenght)
                str = str.Substring(0, TextRecieptInfoLenght);

            return new string(symbolLine, (TextRecieptInfoLenght - str.Length)/2) + str +
                   new string(symbolLine,TextRecieptInfoLenght - str.Length - (TextRecieptInfoLenght - str.Length)/2);
        }

        public static string FormatText(char c)
        {
            return new string(c, TextRecieptInfoLenght);
        }
    }
}
