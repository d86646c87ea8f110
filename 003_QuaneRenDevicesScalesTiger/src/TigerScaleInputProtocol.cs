/*
 * Drives a scale over a serial link: Connect opens the port and marks the protocol open, and every
 * send or read throws until then. Commands go out as a single byte, a three-byte frame, or a
 * nine-byte frame carrying a six-digit decimal parameter with its digits reversed. Each send first
 * discards unread input, so a GetData call that follows reads only the reply. GetData takes six
 * ASCII characters, restores their order and parses them as an unsigned number.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace QuaneRen.Devices.Scales.Tiger
{
    class TigerScaleInputProtocol
    {
        protected Port Port;
        protected SerialPort ComPort;

        private bool _isOpen;

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
        }

        public TigerScaleInputProtocol()
        {
            ComPort = new SerialPort();
        }

        public void Connect(Port port)
        {
            // Only serial or emulated COM ports are accepted, and other types throw before any
            // field changes.
            if (port.Type != PortType.SerialCom && port.Type != PortType.EmulatorCOM)
            {
                throw new DeviceException(TigerStrings.GetString(1));
            }

            Port = port;

            // The port name comes from port.ToString(), and reads give up after 500 ms.
            ComPort = new SerialPort(port.ToString());
            ComPort.BaudRate = 4800;
            ComPort.DataBits = 8;
            ComPort.Parity = Parity.Even;
            ComPort.StopBits = StopBits.One;
            ComPort.ReadTimeout = 500;

            ComPort.Open();
            // The flag is set only after Open returns, so a failed Open leaves the protocol
            // closed.
            _isOpen = true;
        }

        public void Disconnect()
        {
            ComPort.Close();
            _isOpen = false;
        }

        public void SendCommand(Command cmd)
        {
            if (!IsOpen)
            {
                throw new DeviceException(TigerStrings.GetString(5));
            }

            // The frame is two zero bytes followed by the command code.
            byte[] buffer = new byte[3];
            buffer[0] = 0x00;
            buffer[1] = 0x00;
            buffer[2] = (byte)cmd;
            // Stale bytes are dropped so that the next GetData cannot pick up an earlier reply.
            ClearBufer();
            ComPort.Write(buffer, 0, buffer.Length);
        }

        public void SendCommand(Command cmd, uint param)
        {
            if (!IsOpen)
            {
                throw new DeviceException(TigerStrings.GetString(5));
            }

            byte[] buffer = new byte[9];
            buffer[0] = 0x00;
            buffer[1] = 0x00;
            buffer[2] = (byte)cmd;

            // Задание параметра - цена или тара, - в виде 6-разрядного числа.
            String pstr = param.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Values over six digits do not fit the field and are refused.
            if (pstr.Length > 6)
                throw new ArgumentOutOfRangeException(nameof(param));
            // Left-pads to six digits, so 1234 becomes "001234".
            pstr = new string('0', 6 - pstr.Length) + pstr;
            for (int i = 0; i < pstr.Length; i++)
            {
                // The most significant digit goes last: "001234" fills buffer[3..8] with
                // '4','3','2','1','0','0'.
                buffer[8 - i] = Encoding.ASCII.GetBytes(new char[] { pstr[i] })[0];
            }
            ClearBufer();
            ComPort.Write(buffer, 0, buffer.Length);
        }

        public void SendCommand1B (Command cmd)
        {
            if (!IsOpen)
            {
                throw new DeviceException(TigerStrings.GetString(5));
            }

            ClearBufer();
            ComPort.Write(new byte[] { (byte)cmd }, 0, 1);
        }

        public uint GetData()
        {
            if (!IsOpen)
            {
                throw new DeviceException(TigerStrings.GetString(5));
            }

            byte[] buffer = new byte[1];
            string result = "";
            string strval = "";

            ulong remainingBytes = 6;
            // Reads only bytes already buffered, so a reply that has not fully arrived leaves
            // remainingBytes above zero.
            while (ComPort.BytesToRead > 0 && ComPort.Read(buffer, 0, 1) == 1 && remainingBytes>0)
            {
                result += Encoding.ASCII.GetString(new byte[] { buffer[0] });
                remainingBytes--;
            }

            if (remainingBytes>0)
            {
                throw new DeviceException(TigerStrings.GetString(4));
            }

            // Undoes the reversed digit order, so "432100" becomes "001234", which parses as 1234.
            for (int i = result.Length - 1; i >= 0; i--)
            {
                strval += result[i].ToString();
            }

            uint value;
            // A reply that is not a number is refused like an incomplete one.
            if (!uint.TryParse(strval, out value))
            {
                throw new DeviceException(TigerStrings.GetString(4));
            }
            return value;
        }

        private void ClearBufer()
        {
            Int32 toread = ComPort.BytesToRead;
            if (toread > 0)
            {
                // Drops only what is buffered at this moment; bytes that arrive later stay unread.
                byte[] buffer = new byte[toread];
                ComPort.Read(buffer, 0, toread);
            }
        }

        public enum Command : byte
        {
            SetTare = 0x01,		// Команда - задать тару.
			SetPrice = 0x02,		// Команда - задать цену.
			GetTotal = 0x03		// Команда - запрос суммы.
        }
    }
}
