/*
 * Adapts a Regula document reader to the point-of-sale barcode scanner interface. Open runs
 * StartOpen on a background thread, and the result callback OnResultReadyXml turns type-15 XML
 * results into a pending message string. The host polls CheckMessage, which raises
 * StringDataInputed with that message and empties it, while ClearMessage just discards it. Every
 * read and write of the pending message happens under _guard, and the single frequency-divider
 * setting is exposed through Parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using READERDEMO;
using QuaneRen.Devices;
using QuaneRen.Devices.InputDevices.BarcodeScaners;
using QuaneRen.Globals;

namespace RegulaReader
{
    public partial class PowerPosRegulaReader : IBarcodeScaner
    {
        #region Константы
        /// <summary>
        /// Настройки
        /// </summary>
        protected enum SettingsParameter
        {
            FrequencyDivider = 1 // Параметр №1 - Делитель частоты видеочипа
        }

        #endregion

        #region IDevice Members

        public String DeviceName { get { return "8A1C09DE-C627-4E7C-9D50-1D521ABDA1DE"; } }
        public String DeviceFriendlyName { get { return "Регула"; } }
        public Port DefaultPort { get { return new Port(PortType.SerialPort); } }
        public PortType[] PortTypes { get { return new[] { PortType.SerialPort }; } }
        public QuaneRen.Globals.Parameter[] Parameters
        {
            get
            {
                // Builds a new one-element array on every read, reporting the current
                // _frequencyDivider.
                return new List<QuaneRen.Globals.Parameter>
			    {
				    new QuaneRen.Globals.Parameter((int)SettingsParameter.FrequencyDivider, _frequencyDivider, 0, 100, "Делитель частоты видеочипа"),
			    }.ToArray();
            }
            set
            {
                // Keys other than FrequencyDivider are ignored; if that key appears more than
                // once, the last entry wins.
                foreach (var parameter in value)
                {
                    switch (parameter.Key)
                    {
                        case (int)SettingsParameter.FrequencyDivider:
                            _frequencyDivider = parameter.IntValue;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the callback's writes to _message with CheckMessage and ClearMessage, which
        /// may run on other threads.
        /// </summary>
        private readonly object _guard = new object();
        protected bool IsOpen;
        private Thread _thread;
        private READERDEMO.RegulaReader _mRegulaReader = null;
        private readonly object _lockDriver = new object();

        public void Open(Port port)
        {
            // The previous reader reference is dropped before the background thread starts, and
            // IsOpen is set at once, without waiting for that thread.
            _mRegulaReader = null;
            _thread = new Thread(StartOpen) { IsBackground = true };
            _thread.Start();
            IsOpen = true;
        }

        /// <summary>
        /// The prefix is not used; this overload behaves exactly like Open(port).
        /// </summary>
        public void Open(Port port, string prefix)
        {
            Open(port);
        }
        public event StringDataInputedEventHandler StringDataInputed;

        /// <summary>
        /// Pending output, built as "code:text|" segments; an empty string means there is nothing
        /// to deliver.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// Scanner result callback. Only result type 15 is parsed; all other types are ignored. Any
        /// parse or conversion failure is swallowed and leaves no message.
        /// </summary>
        void OnResultReadyXml(int atype, object resultxml)
        {


            try
            {
                lock (_guard)
                {
                    if (atype == 15)
                    {
                        var xmldoc = new XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities
                        // referenced by the result.
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(resultxml.ToString());
                        var nodeList = xmldoc.GetElementsByTagName("Document_Field_Analysis_Info");
                        // Reset for each type-15 result, so an earlier message that was never
                        // delivered is replaced, not appended to.
                        _message = string.Empty;
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            var xmlnode = (XmlElement)nodeList.Item(i);
                            if (xmlnode != null)
                            {
                                // A missing Type element gives null, which Convert.ToInt32 turns
                                // into 0; non-numeric text throws, and the catch clears the
                                // message.
                                var type = Convert.ToInt32(xmlnode.GetElementsByTagName("Type").Item(0)?.InnerText);
                                switch (type)
                                {
                                    case (int)eVisualFieldType.FT_ARRAY_OPTIONAL_DATA:
                                        // A missing Field_MRZ yields an empty value, e.g. "48:|".
                                        // A result with an MRZ field followed by an AAMVA 2005
                                        // field gives "49:<mrz>|52:<barcode>|", in XML order.
                                        _message += $"48:{xmlnode.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText}|";
                                        break;

                                    case (int)eVisualFieldType.FT_MACHINE_READABLE_ZONE:
                                        _message += $"49:{xmlnode.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText}|";
                                        break;

                                    case (int)eVisualFieldType.FT_MACHINE_READABLE_ZONE_DL:
                                        _message += $"50:{xmlnode.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText}|";
                                        break;

                                    case (int)eVisualFieldType.FT_AAMVA_2000_BARCODE:
                                        _message += $"51:{xmlnode.GetElementsByTagName("Field_Barcode").Item(0)?.InnerText}|";
                                        break;

                                    case (int)eVisualFieldType.FT_AAMVA_2005_BARCODE:
                                        _message += $"52:{xmlnode.GetElementsByTagName("Field_Barcode").Item(0)?.InnerText}|";
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                lock (_guard)
                    _message = string.Empty;
            }
        }

        public void Close()
        {            
            // Only clears the flag that IsOpened reports.
            IsOpen = false;
        }

        public bool IsOpened { get { return IsOpen; } }

        public Parameter[] GetParameters(PortType portType)
        {
            return Parameters;
        }

        public Parameter[] GetDefaultParameters(PortType portType)
        {
            return GetParameters(portType);
        }

        public bool IsPortSupported(PortType portType)
        {
            // True only for PortType.SerialPort, the sole entry in PortTypes.
            foreach (var type in PortTypes)
            {
                if (type == portType)
                    return true;
            }
            return false;
        }
        #endregion
        #region IBarcodeScaner Members
        /// <summary>
        /// Starts at 2 until the Parameters setter replaces it.
        /// </summary>
        private int _frequencyDivider = 2;
        public bool OnKeyDown(char symbol)
        {
            // Returns false for every symbol.
            return false;
        }
        public void CheckMessage()
        {
            lock (_guard)
            {
                // Delivers only non-empty messages. The event is raised while _guard is held, so a
                // concurrent result callback waits until the handlers return.
                if (!string.IsNullOrEmpty(_message))
                {
                    OnStringDataInputed(_message);
                    _message = string.Empty;
                }
            }
        }
        public void ClearMessage()
        {
            lock (_guard)
            {
                _message = string.Empty;
            }
        }

        protected void OnStringDataInputed(string message)
        {
            var e = new StringDataInputedEventArgs(message, false);
            // With no subscribers nothing is raised, but CheckMessage still clears the message
            // afterwards.
            StringDataInputed?.Invoke(this, e);
        }
    #endregion
    }
}
