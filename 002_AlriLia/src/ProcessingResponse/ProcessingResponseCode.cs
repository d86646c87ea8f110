/*
 * Parses a raw terminal response byte array into a ResponseCode. The first byte selects the
 * outcome, and only an approval reads the remaining fields, each from a fixed offset. The
 * multi-byte numbers are read with BitConverter in the machine's byte order. The local clock
 * supplies the time stamp.
 */
using System;

namespace AlriLia.ProcessingResponse
{
    class ProcessingResponseCode
    {
        internal static ResponseCode ProcessingResponse(byte[] response)
        {
            ResponseCode result = new ResponseCode();
            // Status byte: 0 gives a declined result, 2 an approved one with all fields filled,
            // and 3 a busy result. Any other value throws a plain Exception, and an empty array
            // throws on this index.
            switch (response[0])
            {
                case (0):
                    result.Approved = false;
                    break;
                case (2):
                    result.Approved = true;
                    result.RRN = GetRRN(response);
                    result.FlagCancel = GetFlagCancel(response);
                    result.TypeOperation = GetTypeOperation(response);
                    result.Summa = GetSumma(response);
                    result.Currency = GetCurrency(response);
                    result.Pan = GetPan(response);
                    result.UserDatas = GetUserDatas(response);
                    result.UN = GetUN(response);
                    result.Time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                    break;
                case (3):
                    result.Busy = true;
                    break;
                default:
                    {
                        throw new Exception();
                    }
            }
            return result;
        }

        private static long GetUN(byte[] response)
        {
            // Bytes 1 to 8 hold the operation code as an Int64.
            return BitConverter.ToInt64(response, 1);
        }

        private static string GetUserDatas(byte[] response)
        {
            try
            {
                // Returns every byte from offset 48 to the end as hyphen-separated hex pairs, such
                // as "0A-FF". If reading at that offset throws, the result is null.
                return BitConverter.ToString(response, 48);
            }
            catch
            {
                return null;
            }
        }

        private static string GetPan(byte[] response)
        {
            return BytesToString(response, 29, 19);
        }

        private static int GetCurrency(byte[] response)
        {

            return BitConverter.ToInt16(response, 27);
        }

        private static decimal GetSumma(byte[] response)
        {
            // Bytes 23 to 26 hold the amount as an Int32, which is returned without scaling.
            return BitConverter.ToInt32(response, 23);
        }

        private static byte GetTypeOperation(byte[] response)
        {
            return response[22];
        }

        private static byte GetFlagCancel(byte[] response)
        {

            return response[21];
        }

        private static string GetRRN(byte[] response)
        {
            return BytesToString(response, 9, 12);
        }

        /// <summary>
        /// Maps each byte straight to the char with the same code, so 0x31 0x32 gives "12". Padding
        /// bytes are kept and nothing is trimmed.
        /// </summary>
        private static string BytesToString(byte[] bytes,int offset,int length)
        {
            string str="";
            for(int i=0;i<length;i++)
            {
                str += ((char)bytes[offset + i]).ToString();
            }
            return str;
        }
    }
}
