using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaneRen.Devices.Printers;

namespace AdditionalScreen
{
    /// <summary>
    /// The customer's view on the second monitor: the logo and the receipt column on the left, the media
    /// image (or a page) in the rest of the screen, and a message laid over everything.
    /// </summary>
    public class AdditionalForm : Form
    {
        // The font size that a zoom of 100 percent gives.
        private const float BaseFontSize = 12f;

        private readonly Panel _receiptPanel;
        private readonly PictureBox _logoBox;
        private readonly Label _infoLabel;
        private readonly ListBox _linesList;
        private readonly Label _totalsLabel;
        private readonly Panel _mediaPanel;
        private readonly PictureBox _mediaBox;
        private readonly Panel _messagePanel;
        private readonly PictureBox _messageImage;
        private readonly Label _messageLabel;
        private Control _page;
        private ReceiptInfo _receipt;

        public AdditionalForm()
        {
            // Left and Top set before Show hold only with a manual start position.
            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Text = "Дополнительный монитор";

            _mediaBox = new PictureBox {Name = "mediaBox", Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom};
            _mediaPanel = new Panel {Name = "mediaPanel", Dock = DockStyle.Fill};
            _mediaPanel.Controls.Add(_mediaBox);

            _linesList = new ListBox
                             {
                                 Name = "linesList", Dock = DockStyle.Fill, BorderStyle = BorderStyle.None,
                                 SelectionMode = SelectionMode.None, TabStop = false
                             };
            _totalsLabel = new Label {Name = "totalsLabel", Dock = DockStyle.Bottom, BackColor = Color.WhiteSmoke};
            _infoLabel = new Label {Name = "infoLabel", Dock = DockStyle.Top};
            _logoBox = new PictureBox {Name = "logoBox", Dock = DockStyle.Top, SizeMode = PictureBoxSizeMode.Zoom};
            _receiptPanel = new Panel {Name = "receiptPanel", Dock = DockStyle.Left};
            // Docking takes the last added control first, so the filling list goes in first.
            _receiptPanel.Controls.Add(_linesList);
            _receiptPanel.Controls.Add(_totalsLabel);
            _receiptPanel.Controls.Add(_infoLabel);
            _receiptPanel.Controls.Add(_logoBox);

            _messageImage = new PictureBox {Name = "messageImage", Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom};
            _messageLabel = new Label
                                {
                                    Name = "messageLabel", Dock = DockStyle.Bottom,
                                    TextAlign = ContentAlignment.MiddleCenter, Font = ZoomedFont(200)
                                };
            _messageLabel.Height = _messageLabel.Font.Height * 3;
            _messagePanel = new Panel
                                {
                                    Name = "messagePanel", Visible = false, BorderStyle = BorderStyle.FixedSingle,
                                    BackColor = Color.Ivory
                                };
            _messagePanel.Controls.Add(_messageImage);
            _messagePanel.Controls.Add(_messageLabel);

            Controls.Add(_mediaPanel);
            Controls.Add(_receiptPanel);
            Controls.Add(_messagePanel);
        }

        #region Настройки из профиля кассы

        /// <summary>The page shown while the receipt is paid by a type, by payment type.</summary>
        public Dictionary<PaymentType, string> PaymentsTypes { get; set; }

        public int TextRecieptClntZoom { get; set; }

        public int TextRecieptInfoZoom { get; set; }

        public int TextRecieptTotalsZoom { get; set; }

        public int PercentReceiptWidth { get; set; }

        public int PercentLogoHeight { get; set; }

        public int TextRecieptTotalsCountLines { get; set; }

        public bool IsShowBonusSum { get; set; }

        public bool IsShowClntSum { get; set; }

        public Image Logo { get; set; }

        public Uri WebUri { get; set; }

        public Image MediaImage { get; set; }

        #endregion

        /// <summary>
        /// The receipt on the screen; null empties the receipt column.
        /// </summary>
        public ReceiptInfo Receipt
        {
            get { return _receipt; }
            set
            {
                OnOwnThread(delegate
                                {
                                    _receipt = value;
                                    ShowReceipt();
                                });
            }
        }

        /// <summary>
        /// Lays the view out from the settings: the form's size on its screen, the column and logo sizes
        /// and the fonts.
        /// </summary>
        public void Init()
        {
            // The form fills the screen it stands on, from its Left and Top to the screen's far edges.
            Rectangle area = Screen.FromPoint(Location).Bounds;
            Size = new Size(area.Right - Left, area.Bottom - Top);
            _receiptPanel.Width = Width * PercentReceiptWidth / 100;
            _logoBox.Height = Height * PercentLogoHeight / 100;
            _logoBox.Image = Logo;
            _logoBox.Visible = Logo != null && PercentLogoHeight > 0;
            _infoLabel.Font = ZoomedFont(TextRecieptInfoZoom);
            _linesList.Font = ZoomedFont(TextRecieptClntZoom);
            _totalsLabel.Font = ZoomedFont(TextRecieptTotalsZoom);
            _totalsLabel.Height = LinesHeight(_totalsLabel.Font, TextRecieptTotalsCountLines);
            _mediaBox.Image = MediaImage;
            _messagePanel.SetBounds(Width / 6, Height / 6, Width * 2 / 3, Height * 2 / 3);
            ShowReceipt();
        }

        public void ShowMessage(Image image, string message)
        {
            OnOwnThread(delegate
                            {
                                _messageImage.Image = image;
                                _messageLabel.Text = message;
                                _messagePanel.Visible = true;
                                _messagePanel.BringToFront();
                            });
        }

        public void CloseMessage()
        {
            OnOwnThread(delegate { _messagePanel.Visible = false; });
        }

        /// <summary>
        /// Closes the message and the form; this ends ShowDialog and so the form's thread too.
        /// </summary>
        public void Exit()
        {
            CloseMessage();
            Close();
        }

        /// <summary>
        /// Runs the action on the form's own thread: the host calls from its own one. A closed form takes
        /// no more calls.
        /// </summary>
        private void OnOwnThread(MethodInvoker action)
        {
            if (IsDisposed) return;
            if (InvokeRequired) BeginInvoke(action);
            else action();
        }

        private void ShowReceipt()
        {
            ReceiptInfo receipt = _receipt;
            string info = receipt?.Info ?? "";
            _infoLabel.Text = info;
            // One empty line parts the info from the receipt lines.
            _infoLabel.Height = info.Length == 0 ? 0 : LinesHeight(_infoLabel.Font, info.Split('\n').Length + 1);

            _linesList.BeginUpdate();
            _linesList.Items.Clear();
            if (receipt != null)
            {
                foreach (ReceiptLineInfo line in receipt.Lines)
                {
                    _linesList.Items.Add(line.Name);
                    _linesList.Items.Add(string.Format("    {0:0.###} x {1:0.00} = {2:0.00}", line.Quantity, line.Price, line.Sum));
                }
            }
            _linesList.EndUpdate();
            // The last line is always in view.
            if (_linesList.Items.Count > 0) _linesList.TopIndex = _linesList.Items.Count - 1;

            var totals = new List<string>();
            if (receipt != null)
            {
                totals.Add(string.Format("Итого: {0:0.00}", receipt.TotalSum));
                totals.Add(string.Format("Скидка: {0:0.00}", receipt.DiscountSum));
                totals.Add(string.Format("К оплате: {0:0.00}", receipt.ToPaySum));
                if (IsShowBonusSum) totals.Add(string.Format("Бонусы: {0:0.00}", receipt.BonusSum));
                if (IsShowClntSum)
                {
                    totals.Add(string.Format("Внесено: {0:0.00}", receipt.ClientSum));
                    totals.Add(string.Format("Сдача: {0:0.00}", receipt.ChangeSum));
                }
            }
            _totalsLabel.Text = string.Join(Environment.NewLine, totals.Take(TextRecieptTotalsCountLines));

            string page;
            if (receipt?.PaymentType != null && PaymentsTypes != null && PaymentsTypes.TryGetValue(receipt.PaymentType.Value, out page))
                ShowPage(page);
            else ShowPage(WebUri?.ToString());
        }

        /// <summary>
        /// Shows the page in the media area, or the media image when there is no page.
        /// </summary>
        private void ShowPage(string address)
        {
            if (address != null && _page == null)
            {
                // Mono draws no WebBrowser, so there the page's address stands in its place.
                _page = Environment.OSVersion.Platform == PlatformID.Unix
                            ? new Label {TextAlign = ContentAlignment.MiddleCenter, Font = ZoomedFont(150)}
                            : (Control) new WebBrowser {ScriptErrorsSuppressed = true};
                _page.Name = "page";
                _page.Dock = DockStyle.Fill;
                _mediaPanel.Controls.Add(_page);
            }
            if (address != null)
            {
                var browser = _page as WebBrowser;
                if (browser == null) _page.Text = address;
                else if (browser.Url == null || browser.Url.OriginalString != address) browser.Navigate(address);
                _page.BringToFront();
            }
            if (_page != null) _page.Visible = address != null;
            _mediaBox.Visible = address == null;
        }

        /// <summary>
        /// The height that the given number of text lines take in the font.
        /// </summary>
        private static int LinesHeight(Font font, int lines)
        {
            if (lines <= 0) return 0;
            return TextRenderer.MeasureText(string.Join(Environment.NewLine, Enumerable.Repeat("0", lines)), font).Height;
        }

        private static Font ZoomedFont(int zoom)
        {
            return new Font(FontFamily.GenericSansSerif, BaseFontSize * zoom / 100f);
        }
    }
}
