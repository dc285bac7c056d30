using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Splash screen for the AlveLia CATIA Add-Ins. The status label shows
    /// the messages written to the log file by means of a callback
    /// </summary>
    public sealed partial class SplashScreen : Form
    {
        private delegate void SetStatusCallback(string text);

        /// <summary>
        /// Held in one field so the exact delegate instance registered in Load is the one removed
        /// in FormClosed.
        /// </summary>
        private readonly SetStatusCallback _setStatus;
        private SplashConfig _config;
        /// <summary>
        /// Label1 is drawn in regular weight and Label2 in bold right after it; both are set in
        /// LoadConfig and read on every Paint.
        /// </summary>
        public string Label2;
        public string Label1;

        public SplashScreen()
        {
            Paint += SplashScreen_Paint;
            Load += SplashScreen_Load;
            FormClosed += SplashScreen_FormClosed;

            InitializeComponent();

            _setStatus = SetStatusText;

            LoadConfig();
        }

        private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
        {
            CAXGlobal.Instance.LogFile.UnregisterDelegate(_setStatus);            
        }

        /// <summary>
        /// Initializes the form
        /// </summary>
        private void SplashScreen_Load(System.Object sender, System.EventArgs e)
        {
            LabelVersion.Text = FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion;
            LabelCopyright.Text = My.MyProject.Application.Info.Copyright;

            CAXGlobal.Instance.LogFile.RegisterDelegate(_setStatus);

            // The designer creates the timer stopped, so it only starts here and the three seconds
            // count from when the form loads.
            Timer1.Interval = 3000;
            Timer1.Start();
        }

        private void LoadConfig()
        {
            string dir = Path.GetDirectoryName(Application.ExecutablePath);

            try
            {
                if (dir != null)
                {
                    // Any failure to read or parse the file is swallowed and leaves _config null,
                    // so the default image and labels below apply.
                    _config = XmlConfigManager.ReadXmlConfig<SplashConfig>(Path.Combine(dir, "splash.config"));
                }
            }
            catch (Exception)
            {
                //ignore
            }

            if (_config != null && !String.IsNullOrWhiteSpace(_config.SplashImage) && dir != null &&
                File.Exists(Path.Combine(dir, _config.SplashImage)))
            {
                try
                {
                    // The image is only tried when the file exists; a file that cannot be loaded
                    // as an image keeps the designer's resource image.
                    BackgroundImage = Image.FromFile(Path.Combine(dir, _config.SplashImage));
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            // A configured label replaces the whole title, with no bold part; otherwise both
            // labels get defaults if Label2 is still empty.
            if (_config?.Label != null)
            {
                Label1 = _config.Label;
                Label2 = string.Empty;
            }
            else if (string.IsNullOrEmpty(Label2))
            {
                Label1 = @"AlveLia";
                Label2 = My.MyProject.Application.Info.ProductName;
            }
        }

        /// <summary>
        /// Closes the splash screen once the delay is over
        /// </summary>
        private void Timer1_Tick(System.Object sender, System.EventArgs e)
        {
            Timer1.Stop();
            Close();
        }

        private void SetStatusText(string text)
        {
            if (InvokeRequired)
            {
                // Log messages may arrive on another thread; BeginInvoke queues the same call on
                // the UI thread without waiting for it to run.
                BeginInvoke(new StatusTextCallback(SetStatusText), new object[] { text });
            }
            else
            {
                LabelStatus.Text = text;
                // Lets the label repaint even while the UI thread is busy with startup work.
                Application.DoEvents();
            }
        }

        // Adds a drop shadow to the window
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams retParams = base.CreateParams;
                // ORs in the extra class style so the styles from the base form are kept.
                retParams.ClassStyle = retParams.ClassStyle | 0x20000;
                return retParams;
            }
        }

        private void SplashScreen_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                // set font size that would show the text comfortably on our label
                int fontSize = 0;
                // Grows the pixel size until the regular Label1 plus a space and the bold Label2
                // together exceed 350 pixels; breaking at 18 means 18 was already too wide, and if
                // no size up to 24 overflows the loop ends at 25.
                for (fontSize = 1; fontSize <= 24; fontSize++)
                {
                    using Font f = new Font("Calibri", fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
                    using Font fb = new Font("Calibri", fontSize, FontStyle.Bold, GraphicsUnit.Pixel);

                    if (e.Graphics.MeasureString(Label1 + @" ", f, 400, StringFormat.GenericTypographic).Width + e.Graphics.MeasureString(Label2, fb, 400, StringFormat.GenericTypographic).Width > 350)
                        break;
                }

                // One size below the loop's exit value is the largest that fitted, so 18 gives 17
                // and 25 gives 24. The xpos below centres the title in the 399-pixel client width:
                // with widths of 150 and 100, (399 - 150 - 100) / 2 = 74.5.
                using Font font = new Font("Calibri", fontSize - 1, FontStyle.Regular, GraphicsUnit.Pixel);
                using Font fontb = new Font("Calibri", fontSize - 1, FontStyle.Bold, GraphicsUnit.Pixel);

                // calculate xpos of strings so that the text is centered on the form
                float xpos = (ClientSize.Width - e.Graphics.MeasureString(Label1 + " ", font, 400, StringFormat.GenericTypographic).Width -
                    e.Graphics.MeasureString(Label2, fontb, 400, StringFormat.GenericTypographic).Width) / 2;

                using StringFormat format = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    Alignment = StringAlignment.Near
                };
                e.Graphics.DrawString(Label1, font, System.Drawing.Brushes.Black, xpos, 220, format);
                // Label2 starts where Label1 ends, measured with one space after it, and both are
                // vertically centred on y = 220.
                e.Graphics.DrawString(Label2, fontb, System.Drawing.Brushes.Black, xpos + e.Graphics.MeasureString(Label1 + " ", font, 400, StringFormat.GenericTypographic).Width, 220, format);
            }
            catch
            {
                //sometimes events are thrown AFTER the form already disposed
            }
        }
    }
}
