/*
 * Turns incoming TCP connections into delivered text messages. The constructor starts the listener
 * and a background accept loop. That loop records each accepted socket in the shared client list
 * and gives it its own reading thread. A reading thread collects bytes into a buffer and hands
 * them to Deliver at each delimiter, on silence and when the connection ends. Deliver decodes the
 * bytes, optionally appends them to the log file in the given folder, and calls the callback.
 * Dispose sets the shared stop flag before it stops the listener and closes the listed sockets, so
 * the threads it interrupts end quietly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuaneRen.Globals;

namespace AlriLia
{
    /// <summary>
    /// The printer that the terminal prints its slips to: listens on the local TCP port from the
    /// constructor on. Every connection is read on its own thread; a message ends at 0x04, when
    /// the terminal closes the connection, or after timeout ms without data. The text is read in
    /// code page 1251, and each non-empty message goes to the callback (first character the
    /// terminal's status, then the slip).
    /// </summary>
    public class VirtualTcpPrinter : IDisposable
    {
        #region константы и поля

        /// <summary>
        /// The delimiter byte itself is never added to a message.
        /// </summary>
        const byte EndOfMessage = 0x04;
        const string LogFileName = "VirtualPrinter.log";

        /// <summary>
        /// Static, so the decoder is built once and shared by all instances.
        /// </summary>
        private static readonly Encoding PrinterEncoding = Encoding.GetEncoding(1251);

        private readonly Action<string> _callback;
        private readonly int _timeout;
        private readonly bool _isLoging;
        private readonly string _folder;
        private readonly TcpListener _listener;
        private readonly Thread _acceptThread;
        /// <summary>
        /// Shared by the accept thread, every reading thread and Dispose; each access locks on the
        /// list itself.
        /// </summary>
        private readonly List<Socket> _clients = new List<Socket>();
        /// <summary>
        /// Volatile because Dispose writes it on one thread while the loops read it on others.
        /// </summary>
        private volatile bool _isDisposed;

        #endregion

        #region конструкторы

        /// <summary>
        /// Throws when the port is taken.
        /// </summary>
        public VirtualTcpPrinter(Action<string> callback, int port, int timeout, bool isLoging, string folder)
        {
            _callback = callback;
            // A timeout of zero or below is raised to 1 ms.
            _timeout = Math.Max(1, timeout);
            _isLoging = isLoging;
            _folder = folder;
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            // A background thread does not keep the process alive after the foreground threads
            // end.
            _acceptThread = new Thread(AcceptClients) { IsBackground = true, Name = "VirtualTcpPrinter" };
            _acceptThread.Start();
        }

        #endregion

        #region методы

        private void AcceptClients()
        {
            while (!_isDisposed)
            {
                Socket client;
                try
                {
                    // Blocks until a client connects; Stop in Dispose makes it throw, which ends
                    // the loop.
                    client = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    // The listener is stopped by Dispose.
                    return;
                }
                lock (_clients)
                {
                    _clients.Add(client);
                }
                // The socket goes to ReadClient as the thread's state object.
                new Thread(ReadClient) { IsBackground = true }.Start(client);
            }
        }

        private void ReadClient(object state)
        {
            Socket client = (Socket)state;
            MemoryStream message = new MemoryStream();
            byte[] buffer = new byte[1024];
            try
            {
                while (!_isDisposed)
                {
                    // Poll takes microseconds, so the millisecond timeout is multiplied: 500 ms
                    // becomes 500000 µs. Poll also returns true when the peer has closed, and the
                    // zero-byte Receive below detects that case.
                    if (!client.Poll(_timeout * 1000, SelectMode.SelectRead))
                    {
                        // Silence: what came so far is one message.
                        Deliver(message);
                        continue;
                    }
                    // Receive throws when the socket is closed or reset; the catch below handles
                    // that.
                    int read = client.Receive(buffer);
                    if (read == 0)
                    {
                        break;
                    }
                    // One read may hold several messages or only part of one. Each 0x04 flushes
                    // what came before it, and bytes after the last delimiter wait in the stream
                    // for the next read.
                    for (int i = 0; i < read; i++)
                    {
                        if (buffer[i] == EndOfMessage)
                        {
                            Deliver(message);
                        }
                        else
                        {
                            message.WriteByte(buffer[i]);
                        }
                    }
                }
                // Reached when the peer closes or Dispose sets the flag; an unterminated tail is
                // still delivered.
                Deliver(message);
            }
            catch (Exception e)
            {
                // After Dispose, the closed sockets make Poll or Receive throw; that is expected,
                // so it is not logged.
                if (!_isDisposed)
                {
                    Log.Write(e, "VirtualTcpPrinter");
                }
            }
            finally
            {
                lock (_clients)
                {
                    // If Dispose has already cleared the list, Remove just returns false.
                    _clients.Remove(client);
                }
                client.Close();
            }
        }

        private void Deliver(MemoryStream message)
        {
            // Consecutive delimiters and repeated silent periods reach here with nothing
            // collected, and nothing is delivered.
            if (message.Length == 0)
            {
                return;
            }
            // The bytes are decoded before the stream is emptied, so the same MemoryStream can
            // collect the next message.
            string text = PrinterEncoding.GetString(message.ToArray());
            message.SetLength(0);
            if (_isLoging)
            {
                try
                {
                    // Each entry is a timestamp line followed by the text. A failure to write is
                    // logged and does not stop delivery.
                    File.AppendAllText(Path.Combine(_folder, LogFileName),
                                       DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + Environment.NewLine + text + Environment.NewLine);
                }
                catch (Exception e)
                {
                    Log.Write(e, LogFileName);
                }
            }
            try
            {
                // Runs on the connection's reading thread, so with several connections the
                // callback can run on several threads at once. Its exceptions are logged, so
                // reading continues.
                _callback(text);
            }
            catch (Exception e)
            {
                Log.Write(e, "VirtualTcpPrinter");
            }
        }

        /// <summary>
        /// Stops listening and drops the open connections.
        /// </summary>
        public void Dispose()
        {
            // Set first, so the exceptions that the following Stop and Close cause in other
            // threads are not logged.
            _isDisposed = true;
            _listener.Stop();
            lock (_clients)
            {
                foreach (Socket client in _clients)
                {
                    client.Close();
                }
                _clients.Clear();
            }
            // Waits at most one second for the accept loop to see the stopped listener; the
            // reading threads are not joined.
            _acceptThread.Join(1000);
        }

        #endregion
    }
}
