/*
 * Converts POSBC wire strings into typed message objects and back again. ParseMessage first checks
 * that the text starts with "soeps". It then splits off the header, reads Session-Id and
 * Message-Type from it, and chooses an XmlSerializer by searching the XML body for a known closing
 * tag before deserializing it into Message.Object. GetStrMessage does the reverse: GetHeader
 * rebuilds the header and the serialized object is appended to it. GetXmlMessage produces only the
 * XML. Both writers also store their output in message.StrMessage, so whichever of them ran last
 * decides what that property holds. Utf8StringWriter makes the emitted XML declaration name UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages
{
    /// <summary>
    /// Класс для парсинга и создания POSBC сообщений
    /// </summary>
    public static class MessageHelper
    {
        /// <summary>
        /// Header keys are searched for literally and case-sensitively inside the header.
        /// GetSessionId and GetMessageType skip past the key, then strip the "=" and surrounding
        /// spaces from the value.
        /// </summary>
        private static string _headerSessionId = "Session-Id";
        private static string _headerMessageType = "Message-Type";

        /// <summary>
        /// Параспинг сообщения
        /// </summary>
        /// <param name="message">Сообщения в строковом формате</param>
        /// <returns>Сообщение POSBC</returns>
        public static Message ParseMessage(string message)
        {
            // The text must begin exactly with "soeps" at index 0. A prefix found later, or none
            // at all, is rejected here. A null message fails sooner, with NullReferenceException,
            // because IndexOf is called on it.
            if (message.IndexOf("soeps", StringComparison.Ordinal) != 0)
            {
                throw new ArgumentException("Поврежденный пакет!");
            }
            // The search starts at index 6, so it skips the "~" at index 5 that follows "soeps"
            // and finds the "~" that closes the header. Example:
            // "soeps~Session-Id=5|Message-Type=REQ|~<xml…>" gives a header ending at that second
            // "~", which is included. If no such "~" exists, IndexOf returns -1 and the header
            // becomes the empty string. A message shorter than six characters makes IndexOf throw
            // ArgumentOutOfRangeException.
            string messageHeader = message.Substring(0, message.IndexOf("~", 6, StringComparison.Ordinal) + 1);
            // Replace removes every occurrence of the header text. What is left is the XML body
            // that the serializer reads. If the header came out empty, Replace throws
            // ArgumentException, because it rejects a zero-length search string.
            string messageCore = message.Replace(messageHeader, string.Empty);

            // The header is parsed before the body is touched. A bad Session-Id or Message-Type
            // therefore throws before any XML work starts. StrMessage keeps the whole original
            // text, header included.
            Message objMessage = new Message
                {
                    MessageType = GetMessageType(messageHeader),
                    SessionId = GetSessionId(messageHeader),
                    StrMessage = message
                };

            // Staying null after the tag checks means the body matched no known message. Each
            // branch tests for this and throws.
            XmlSerializer xmlSerializer = null;
            // The header's Message-Type decides which family of tags is searched. A request
            // closing tag inside a message marked RESP will not be recognized.
            switch (objMessage.MessageType)
            {
                case MessageType.Request:
                    // Each test matches a full closing tag, including its ">". This is why
                    // "</scsns:Initialize>" does not match a body that only contains
                    // "</scsns:InitializePrinter>", and why AddCustomer does not collide with
                    // AddCustomerBirthdate. If a body contains several known tags, the first test
                    // in this chain wins. The namespace prefix is part of the literal, so the same
                    // element written with another prefix is not recognized.
                    if (messageCore.Contains("</scsns:AddCoupon>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddCouponRequest));
                    }
                    else if (messageCore.Contains("</scsns:AddCustomerBirthdate>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddCustomerBirthdateRequest));
                    }
                    else if (messageCore.Contains("</scsns:AddCustomer>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddCustomerRequest));
                    }
                    else if (messageCore.Contains("</scsns:AddItem>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddItemRequest));
                    }
                    else if (messageCore.Contains("</scsns:AddReceiptLines>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddReceiptLinesRequest));
                    }
                    else if (messageCore.Contains("</scsns:AddTender>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.AddTenderRequest));
                    }
                    else if (messageCore.Contains("</scsns:ArchiveCurrentReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.ArchiveCurrentReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:CancelAction>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.CancelActionRequest));
                    }
                    else if (messageCore.Contains("</scsns:ContinueAction>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.ContinueActionRequest));
                    }
                    else if (messageCore.Contains("</scsns:GetTotals>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.GetTotalsRequest));
                    }
                    else if (messageCore.Contains("</scsns:InitializePrinter>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.InitializePrinterRequest));
                    }
                    else if (messageCore.Contains("</scsns:Initialize>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.InitializeRequest));
                    }
                    else if (messageCore.Contains("</scsns:PrintArchivedReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.PrintArchivedReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:PrintCurrentReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.PrintCurrentReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:Print>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.PrintRequest));
                    }
                    else if (messageCore.Contains("</scsns:PurgeArchivedReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.PurgeArchivedReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:QueryStatus>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.QueryStatusRequest));
                    }
                    else if (messageCore.Contains("</scsns:RemoveReceiptLines>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.RemoveReceiptLinesRequest));
                    }
                    else if (messageCore.Contains("</scsns:ReplayCurrentReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.ReplayCurrentReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:ReportStatusEvents>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.ReportStatusEventsRequest));
                    }
                    else if (messageCore.Contains("</scsns:ReprintReceipts>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.ReprintReceiptsRequest));
                    }
                    else if (messageCore.Contains("</scsns:SignOff>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.SignOffRequest));
                    }
                    else if (messageCore.Contains("</scsns:StartTransaction>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.StartTransactionRequest));
                    }
                    else if (messageCore.Contains("</scsns:SuppressPaperReceipt>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.SuppressPaperReceiptRequest));
                    }
                    else if (messageCore.Contains("</scsns:Suspend>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.SuspendRequest));
                    }
                    else if (messageCore.Contains("</scsns:Terminate>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.TerminateRequest));
                    }
                    else if (messageCore.Contains("</scsns:VoidLastItem>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.VoidLastItemRequest));
                    }
                    else if (messageCore.Contains("</scsns:VoidTransaction>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Request.VoidTransactionRequest));
                    }

                    if (xmlSerializer != null)
                    {
                        // Deserialize reads the header-less body. XmlSerializer throws
                        // InvalidOperationException when the XML is malformed or its root element
                        // and namespace do not match the chosen type's XmlRoot.
                        using (TextReader tr = new StringReader(messageCore))
                        {
                            objMessage.Object = xmlSerializer.Deserialize(tr);
                            tr.Close();
                        }
                    }
                    else
                    {
                        // A Request body with none of the listed closing tags ends parsing with
                        // ArgumentException. No partially filled Message is returned.
                        throw new ArgumentException("Неизвестное сообщение!");
                    }

                    // On success the caller gets MessageType, SessionId, the original text, and
                    // Object set to the concrete request class.
                    return objMessage;
                case MessageType.Event:

                    // Event bodies are matched on the "schema" prefix, not "scsns". Five event
                    // types are recognized.
                    if (messageCore.Contains("</schema:CustomerEvent>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Event.CustomerEvent));
                    }
                    else if (messageCore.Contains("</schema:POSBCStatusEvent>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Event.PosBcStatusEvent));
                    }
                    else if (messageCore.Contains("</schema:POSReceiptEvent>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Event.PosReceiptEvent));
                    }
                    else if (messageCore.Contains("</schema:TotalsEvent>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Event.TotalsEvent));
                    }
                    else if (messageCore.Contains("</schema:TransactionStatusEvent>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Event.TransactionStatusEvent));
                    }

                    // Same deserialize-or-throw step as for requests, applied to the event body.
                    if (xmlSerializer != null)
                    {
                        using (TextReader tr = new StringReader(messageCore))
                        {
                            objMessage.Object = xmlSerializer.Deserialize(tr);
                            tr.Close();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Неизвестное сообщение!");
                    }

                    return objMessage;
                // Response bodies are matched on the "schema" prefix, except the final
                // CallbackResponse check, which uses "scsns".
                case MessageType.Response:

                    if (messageCore.Contains("</schema:AddCouponResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddCouponResponse));
                    }
                    else if (messageCore.Contains("</schema:AddCustomerBirthdateResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddCustomerBirthdateResponse));
                    }
                    else if (messageCore.Contains("</schema:AddCustomerResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddCustomerResponse));
                    }
                    else if (messageCore.Contains("</schema:AddItemResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddItemResponse));
                    }
                    else if (messageCore.Contains("</schema:AddReceiptLinesResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddReceiptLinesResponse));
                    }
                    else if (messageCore.Contains("</schema:AddTenderResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.AddTenderResponse));
                    }
                    else if (messageCore.Contains("</schema:ArchiveCurrentReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.ArchiveCurrentReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:CancelActionResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.CancelActionResponse));
                    }
                    else if (messageCore.Contains("</schema:ContinueActionResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.ContinueActionResponse));
                    }
                    else if (messageCore.Contains("</schema:GetTotalsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.GetTotalsResponse));
                    }
                    else if (messageCore.Contains("</schema:InitializePrinterResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.InitializePrinterResponse));
                    }
                    else if (messageCore.Contains("</schema:InitializeResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.InitializeResponse));
                    }
                    else if (messageCore.Contains("</schema:PrintArchivedReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.PrintArchivedReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:PrintCurrentReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.PrintCurrentReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:PrintResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.PrintResponse));
                    }
                    else if (messageCore.Contains("</schema:PurgeArchivedReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.PurgeArchivedReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:QueryStatusResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.QueryStatusResponse));
                    }
                    else if (messageCore.Contains("</schema:RemoveReceiptLinesResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.RemoveReceiptLinesResponse));
                    }
                    else if (messageCore.Contains("</schema:ReplayCurrentReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.ReplayCurrentReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:ReportStatusEventsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.ReportStatusEventsResponse));
                    }
                    else if (messageCore.Contains("</schema:ReprintReceiptsResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.ReprintReceiptsResponse));
                    }
                    else if (messageCore.Contains("</schema:SignOffResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.SignOffResponse));
                    }
                    else if (messageCore.Contains("</schema:StartTransactionResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.StartTransactionResponse));
                    }
                    else if (messageCore.Contains("</schema:SuppressPaperReceiptResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.SuppressPaperReceiptResponse));
                    }
                    else if (messageCore.Contains("</schema:SuspendResponse>"))
                    {
                        // The SuspendResponse tag is deserialized into the
                        // SuspendTransactionResponse class. The class name and tag name differ
                        // here.
                        xmlSerializer = new XmlSerializer(typeof(Response.SuspendTransactionResponse));
                    }
                    else if (messageCore.Contains("</schema:TerminateResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.TerminateResponse));
                    }
                    else if (messageCore.Contains("</schema:VoidLastItemResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.VoidLastItemResponse));
                    }
                    else if (messageCore.Contains("</schema:VoidTransactionResponse>"))
                    {
                        xmlSerializer = new XmlSerializer(typeof(Response.VoidTransactionResponse));
                    }
                    else if (messageCore.Contains("</scsns:CallbackResponse>"))
                    {
                        // CallbackResponse has no BaseResponse parent, so it carries no schema
                        // namespace declaration of its own.
                        xmlSerializer = new XmlSerializer(typeof(Response.CallbackResponse));
                    }

                    // Same deserialize-or-throw step, applied to the response body.
                    if (xmlSerializer != null)
                    {
                        using (TextReader tr = new StringReader(messageCore))
                        {
                            objMessage.Object = xmlSerializer.Deserialize(tr);
                            tr.Close();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Неизвестное сообщение!");
                    }

                    return objMessage;
                default:
                    throw new ArgumentException("Неизвестное сообщение!");
            }
        }

        /// <summary>
        /// Получить строковое представление сообщения
        /// </summary>
        /// <param name="message">Сообщение POSBC</param>
        /// <returns>Строковое представление сообщения</returns>
        public static string GetStrMessage(Message message)
        {
            // The header is built before the type is checked, so the Message's SessionId and
            // MessageType must already be set. Example: SessionId 5 and Request give
            // "soeps~Session-Id=5|Message-Type=REQ|~", with the XML appended after the final "~".
            string strMessage = GetHeader(message.SessionId, message.MessageType);

            XmlSerializer xmlSerializer;
            // All three known types share one path, because the serializer is chosen from the
            // object itself, not from the message type.
            switch (message.MessageType)
            {
                case MessageType.Request:
                case MessageType.Response:
                case MessageType.Event:

                    // The serializer is created from Object's runtime type. That type must carry
                    // the XmlRoot mapping that ParseMessage expects on the way back in. A null
                    // Object throws NullReferenceException here.
                    xmlSerializer = new XmlSerializer(message.Object.GetType());
                    // A plain StringWriter reports UTF-16, and XmlSerializer writes the writer's
                    // encoding into the XML declaration. Utf8StringWriter makes the declaration
                    // say utf-8 instead. The string itself is still a .NET string.
                    using (StringWriter strWriter = new Utf8StringWriter())
                    {
                        xmlSerializer.Serialize(strWriter, message.Object);
                        strMessage += strWriter.ToString();
                        strWriter.Close();
                    }

                    // The Message passed in is modified: StrMessage is overwritten with the full
                    // header-plus-XML text that is returned.
                    message.StrMessage = strMessage;

                    return strMessage;
                default:
                    throw new ArgumentException("Неизвестное сообщение!");
            }
        }

        /// <summary>
        /// Получить xml представление сообщения
        /// </summary>
        /// <param name="message">Сообщение POSBC</param>
        /// <returns>XML представление сообщения</returns>
        public static string GetXmlMessage(Message message)
        {
            // Same serialization as GetStrMessage, but no header is added, so the result is the
            // bare XML document.
            string strMessage = "";

            XmlSerializer xmlSerializer;
            switch (message.MessageType)
            {
                case MessageType.Request:
                case MessageType.Response:
                case MessageType.Event:

                    xmlSerializer = new XmlSerializer(message.Object.GetType());
                    using (StringWriter strWriter = new Utf8StringWriter())
                    {
                        xmlSerializer.Serialize(strWriter, message.Object);
                        strMessage += strWriter.ToString();
                        strWriter.Close();
                    }

                    // StrMessage is replaced with header-less XML. After this call it no longer
                    // starts with "soeps", until GetStrMessage is called again.
                    message.StrMessage = strMessage;

                    return strMessage;
                default:
                    throw new ArgumentException("Неизвестное сообщение!");
            }
        }

        /// <summary>
        /// Returns the integer between "Session-Id" and the next "|". Example:
        /// "soeps~Session-Id=5|Message-Type=REQ|~" leaves "=5|Message-Type=REQ|~" after the key.
        /// Cutting at the first "|" gives "=5", and removing "=" and trimming gives 5.
        /// </summary>
        private static int GetSessionId(string header)
        {
            string sessionId = header.Substring(header.IndexOf(_headerSessionId, StringComparison.Ordinal) + _headerSessionId.Length);
            // If no "|" follows the key, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException. Replace removes every "=", not just the leading one.
            sessionId = sessionId.Substring(0, sessionId.IndexOf("|", StringComparison.Ordinal)).Replace("=", string.Empty).Trim();
            // int.Parse throws FormatException when the value is not a plain integer, and
            // OverflowException when it does not fit in an int.
            return int.Parse(sessionId);
        }

        /// <summary>
        /// Maps the Message-Type header value to the enum. Example: the text after the key is
        /// "=REQ|~", which is cut to "=REQ" and cleaned to "REQ", giving MessageType.Request.
        /// </summary>
        private static MessageType GetMessageType(string header)
        {
            string messageType = header.Substring(header.IndexOf(_headerMessageType, StringComparison.Ordinal) + _headerMessageType.Length);
            messageType = messageType.Substring(0, messageType.IndexOf("|", StringComparison.Ordinal)).Replace("=", string.Empty).Trim();
            // Matching is exact and case-sensitive: "req" or "Req" falls to the default case and
            // throws.
            switch (messageType)
            {
                case "RESP":
                    return MessageType.Response;
                case "REQ":
                    return MessageType.Request;
                case "EVENT":
                    return MessageType.Event;
                default:
                    throw new ArgumentException("Не известный тип сообщения!");
            }
        }

        /// <summary>
        /// Produces the header layout that ParseMessage reads back: the "soeps" prefix, the two
        /// keys separated by "|", and a closing "~" that lies after index 6 in every case.
        /// </summary>
        private static string GetHeader(int sessionId, MessageType messageType)
        {
            return string.Format("soeps~Session-Id={0}|Message-Type={1}|~", sessionId, GetMessageTypeStr(messageType));
        }

        /// <summary>
        /// The reverse of GetMessageType. Writing REQ, RESP or EVENT here keeps round-trips through
        /// ParseMessage consistent.
        /// </summary>
        private static string GetMessageTypeStr(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Event:
                    return "EVENT";
                case MessageType.Request:
                    return "REQ";
                case MessageType.Response:
                    return "RESP";
                default:
                    // For an enum value outside the three, the header gets an empty type.
                    // GetStrMessage then throws in its own switch anyway.
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// UTF8 StringWriter
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Кодировка
        /// </summary>
        public override Encoding Encoding
        {
            // XmlSerializer reads this property when it writes the XML declaration; that is the
            // only place the value has an effect.
            get { return Encoding.UTF8; }
        }
    }
}
