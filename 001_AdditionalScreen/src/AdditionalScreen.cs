/*
 * Drives a second monitor as a customer-facing indicator device by opening a window placed to the
 * right of the primary screen and feeding it receipt data. Open builds the window, configures it
 * from the current cash profile through Init, and then shows it. On non-Unix platforms the window
 * runs modally on its own STA thread, and on Unix it is shown from the caller's thread. Clear,
 * Close and ShowAddDisplayReceipt act on the window held in _form and check the shared _isOpen
 * flag, which Open sets and Close resets.
 */
using QuaneRen.Globals;
using System.Windows.Forms;
using QuaneRen.Devices.OutputDevices;
using QuaneRen.Devices;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using QuaneRen.Devices.Printers;
using QuaneRen.MP2003.Globals.CashDesk;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.Globals;
using Microsoft.Win32;

namespace AdditionalScreen
{
    public class AdditionalScreen : IIndicator
    {
        /// <summary>
        /// Created in Open; on non-Unix it lives on _thread, so calls from other threads may need
        /// to marshal onto it, as Close does.
        /// </summary>
        private AdditionalForm _form;
        private Thread _thread;
        private Thread _threadMessage;
        private bool _isOpen;
        /// <summary>
        /// Becomes true the first time ShowAddDisplayReceipt gets a non-null receipt, and nothing
        /// here resets it.
        /// </summary>
        private bool _isLoadRec = false;
        
        public AdditionalScreen()
        {
            _isOpen = false;
        }

        #region Реализация интерфейса IIndicator

        public int RowCount
        {
            get { return 2; }
        }

        public int RowLength
        {
            get { return 20; }
        }
        
        public bool IsAddDisplay {get {return true;}}

        public string DeviceName
        {
            get { return "Дополнительный монитор"; }
        }

        public string DeviceFriendlyName
        {
            get { return "Дополнительный монитор"; }
        }

        public Port DefaultPort
        {
            get { return new Port(PortType.AddDisplay); }
        }

        public PortType[] PortTypes
        {
            get { return new[] {PortType.AddDisplay}; }
        }

        /// <summary>
        /// The getter builds a fresh empty array on each call and the setter discards its value, so
        /// GetParameters and GetDefaultParameters always return an empty array.
        /// </summary>
        public Parameter[] Parameters
        {
            get { return new Parameter[0]; }
            set { }
        }

        public bool IsOpened
        {
            get { return _isOpen; }
        }

        public void ShowAddDisplayMessage(Image image, string message)
        {
            // Throws when only one monitor is attached. With two or more monitors, a missing
            // window means the call does nothing.
            if (Screen.AllScreens.Length > 1)
                _form?.ShowMessage(image, message);
            else throw new DeviceException("Подключен только один монитор!");
        }

        public void Clear()
        {
            try
            {
                // Returns quietly when the device is not open, so calling Clear before Open or
                // after Close is harmless.
                if (!IsOpened) return;
                if (_form != null)
                {
                    _form.Receipt = null;
                    _form.CloseMessage();
                }
            }
            catch (Exception e)
            {
                // Any failure from the form is rethrown as DeviceException, keeping the cause as
                // the inner exception.
                throw new DeviceException("Ошибка очистки данных на втором мониторе!", e);
            }
        }

        public void Close()
        {
            try
            {
                // Called from a thread other than the window's own, Exit is marshalled through
                // Invoke onto the window's thread. That branch calls only Exit and skips
                // CloseMessage.
                if (_form != null && _form.InvokeRequired)
                {
                    _form?.Invoke(new MethodInvoker(_form.Exit));
                }
                else
                {
                    _form?.CloseMessage();
                    _form?.Exit();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // Reset even when closing threw, because the catch above swallows every exception, so
            // IsOpened reports false after any Close.
            _isOpen = false;
        }


        public Parameter[] GetDefaultParameters(PortType portType)
        {
            return GetParameters(portType);
        }

        public Parameter[] GetParameters(PortType portType)
        {
            return Parameters;
        }

        /// <summary>
        /// Scans PortTypes linearly, so only PortType.AddDisplay returns true.
        /// </summary>
        public bool IsPortSupported(PortType portType)
        {
            foreach (PortType type in PortTypes)
            {
                if (type == portType)
                {
                    return true;
                }
            }
            return false;
        }

        public void Open(Port port)
        {
            // Needs at least two screens; with one screen Open throws before any window or thread
            // is created.
            if (Screen.AllScreens.Length > 1)
            {
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    // On this branch _form and _isOpen are assigned on the new thread, so they
                    // keep their earlier values until that thread reaches them.
                    _thread = new Thread(delegate()
                                             {
                                                 try
                                                 {
                                                     _form = new AdditionalForm();
                                                     // Placing the window one pixel past the primary
                                                     // monitor's width puts it on a screen to the right;
                                                     // with a 1920-pixel primary monitor, Left is 1921.
                                                     _form.Left =
                                                         SystemInformation.PrimaryMonitorSize.Width + 1;
                                                     _form.Top = 0;
                                                     Init(_form);
                                                     _form.Init();
                                                     _isOpen = true;
                                                     // ShowDialog blocks this thread until the window
                                                     // closes, which keeps the thread alive as the
                                                     // window's message loop.
                                                     _form.ShowDialog();
                                                 }
                                                 catch (Exception e)
                                                 {
                                                     // Startup errors are only logged here and never
                                                     // reach the caller of Open; IsOpened stays false if
                                                     // the failure happened before it was set.
                                                     Log.Write(e, this);
                                                 }
                                             });
                    // Windows Forms windows need a single-threaded apartment, so this is set
                    // before Start.
                    _thread.ApartmentState = ApartmentState.STA;
                    _thread.Start();
                }
                else
                {
                    // On Unix the window is shown non-modally from the calling thread, so the
                    // caller's thread must keep handling its messages.
                    _form = new AdditionalForm();
                    _form.Left =
                        SystemInformation.PrimaryMonitorSize.Width + 1;
                    _form.Top = 0;
                    Init(_form);
                    _form.Init();
                    _isOpen = true;
                    _form.Show();
                }
            }
            else throw new DeviceException("Подключен только один монитор!");
        }

        public void SetDefaultMessage(string message)
        {
        }

        public void SetDefaultMessage(string message, int row)
        {
        }

        public void SetDefaultMessage(string[] messages)
        {
        }

        public void ShowMessage(string message)
        {
        }

        public void ShowMessage(string message, int row)
        {
        }

        public void ShowMessage(string[] messages)
        {
        }
        
        public void ShowAddDisplayQr(string qr, string message)
        {

        }

        public void ShowAddDisplayReceipt(ReceiptInfo receiptInfo)
        {
            try
            {
                // When the device is not open or no window exists, the receipt is dropped without
                // an error.
                if (_isOpen && _form != null)
                {
                    _form.Receipt = receiptInfo;
                    if(!_isLoadRec && receiptInfo != null)
                    {
                        _isLoadRec = true; 
                        _form.Receipt = receiptInfo;
                    }
                }
                   
            }
            catch (Exception e)
            {
                throw new DeviceException("Не удается отобразить чек", e);
            }
        }

        #endregion

        /// <summary>
        /// Must run before form.Init, which Open calls next, so the form already holds its payment
        /// URLs, zoom levels, sizes and media settings.
        /// </summary>
        private void Init(AdditionalForm form)
        {
            if (Environment.OSVersion.Platform!= PlatformID.Unix) 
            {
                string registryPath = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
                // Opens the current user's FEATURE_BROWSER_EMULATION key for writing, creating it
                // when missing, and sets the value 11000 under the name CashDesk.exe. This happens
                // before the WebUri setting at the end of the method.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath, true);
                if (key == null) key = Registry.CurrentUser.CreateSubKey(registryPath);
                key.SetValue("CashDesk.exe", 11000);
                key.Close();
            }

            //PAYMENTS
            var paymentTypes = new Dictionary<PaymentType, string>();
            // Every setting below is read from the current cash profile of the domain service's
            // single instance.
            var profile = CashDeskDomainService.GetUniqueInstance().CurrentCashProfile;
            var value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlCard);
            // Only payment types with a non-empty URL get an entry, so the dictionary holds zero
            // to six entries, each key at most once.
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentCard, value);
            value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlCheck);
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentCheck, value);
            value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlBonus);
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentBonus, value);
            value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlCash);
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentCash, value);
            value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlCredit);
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentCredit, value);
            value = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUrlServiceCharge);
            if (!string.IsNullOrEmpty(value)) paymentTypes.Add(PaymentType.PaymentServ, value);
            form.PaymentsTypes = paymentTypes;

            //RECEIPTS
            int? number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenReceiptClntZoom);
            // Missing or out-of-range values fall back to a default. For example, 10 or null gives
            // 150 and 500 stays 500; zoom values are bounded 20 to 1000.
            form.TextRecieptClntZoom = number != null && (number >= 20 && number <= 1000) ? number.Value : 150;
            number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenReceiptInfoZoom);
            form.TextRecieptInfoZoom = number != null && (number >= 20 && number <= 1000) ? number.Value : 100;
            number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenReceiptTotalsZoom);
            form.TextRecieptTotalsZoom = number != null && (number >= 20 && number <= 1000) ? number.Value : 150;
            number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenReceiptWidth);
            // Receipt width and logo height are percentages limited to 0–100, with defaults of 40
            // and 10, and the totals line count is limited to 0–20 with a default of 4.
            form.PercentReceiptWidth = number != null && (number >= 0 && number <= 100) ? number.Value : 40;
            number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenLogoHeight);
            form.PercentLogoHeight = number != null && (number >= 0 && number <= 100) ? number.Value : 10;
            number = profile.Parameters.GetNumberParameter(CashPvg.AddScreenTextRecieptTotalsCountLines);
            form.TextRecieptTotalsCountLines = number != null && (number >= 0 && number <= 20) ? number.Value : 4;
            form.IsShowBonusSum = profile.Parameters[CashPvg.AddScreenIsShowBonusSumm];
            form.IsShowClntSum = profile.Parameters[CashPvg.AddScreenIsShowClientSumm];

            //LOGO AND MEDIA
            form.Logo = profile.Parameters.GetImageParameter(CashBPvg.AddScreenLogo);
            var stringWebUri = profile.Parameters.GetStringParameter(CashSPvg.AddScreenUri);
            Uri uri = null;
            // A web page is used only off Unix, when the address is not blank and parses as an
            // absolute or relative Uri. In every other case the form gets the configured media
            // image.
            if (Environment.OSVersion.Platform != PlatformID.Unix && !string.IsNullOrEmpty(stringWebUri.Trim()) && Uri.TryCreate(stringWebUri, UriKind.RelativeOrAbsolute, out uri))
            {
                form.WebUri = uri;
            }
            else
            {
                form.MediaImage = profile.Parameters.GetImageParameter(CashBPvg.AddScreenMediaImage);
            }
        }
    }
}
