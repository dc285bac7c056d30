using System.ComponentModel;
using System.Windows.Forms;
namespace Common		{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]	public partial class	SplashScreen : System.Windows.Forms.Form
	{

		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private IContainer components;
		private System.Windows.Forms.Timer withEventsField_Timer1;
		public System.Windows.Forms.Timer Timer1 {
			get { return withEventsField_Timer1; }
			set {
				if (withEventsField_Timer1 != null) {
					withEventsField_Timer1.Tick -= Timer1_Tick;
				}
				withEventsField_Timer1 = value;
				if (withEventsField_Timer1 != null) {
					withEventsField_Timer1.Tick += Timer1_Tick;
				}
			}
		}
		public System.Windows.Forms.Label Line1;
		public System.Windows.Forms.Label LabelStatus;
		public System.Windows.Forms.Label LabelVersion;
		public System.Windows.Forms.Label LabelCopyright;
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.Timer1 = new System.Windows.Forms.Timer(components);
			Line1 = new System.Windows.Forms.Label();
			LabelStatus = new System.Windows.Forms.Label();
			LabelVersion = new System.Windows.Forms.Label();
			LabelCopyright = new System.Windows.Forms.Label();
			SuspendLayout();
			//
			//Timer1
			//
			Timer1.Interval = 1;
			//
			//Line1
			//
			Line1.BackColor = System.Drawing.SystemColors.WindowText;
			Line1.Location = new System.Drawing.Point(7, 301);
			Line1.Name = "Line1";
			Line1.Size = new System.Drawing.Size(385, 1);
			Line1.TabIndex = 5;
			//
			//LabelStatus
			//
			LabelStatus.BackColor = System.Drawing.Color.Transparent;
			LabelStatus.Cursor = System.Windows.Forms.Cursors.Default;
			LabelStatus.Font = new System.Drawing.Font("Calibri", 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, System.Convert.ToByte(0));
			LabelStatus.ForeColor = System.Drawing.Color.Black;
			LabelStatus.Location = new System.Drawing.Point(7, 308);
			LabelStatus.Name = "LabelStatus";
			LabelStatus.RightToLeft = System.Windows.Forms.RightToLeft.No;
			LabelStatus.Size = new System.Drawing.Size(386, 15);
			LabelStatus.TabIndex = 3;
			//
			//LabelVersion
			//
			LabelVersion.BackColor = System.Drawing.Color.Transparent;
			LabelVersion.Cursor = System.Windows.Forms.Cursors.Default;
			LabelVersion.Font = new System.Drawing.Font("Calibri", 8.25f);
			LabelVersion.ForeColor = System.Drawing.Color.Black;
			LabelVersion.Location = new System.Drawing.Point(112, 245);
			LabelVersion.Name = "LabelVersion";
			LabelVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			LabelVersion.Size = new System.Drawing.Size(177, 12);
			LabelVersion.TabIndex = 1;
			LabelVersion.Text = "0.0";
			LabelVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			//LabelCopyright
			//
			LabelCopyright.BackColor = System.Drawing.Color.Transparent;
			LabelCopyright.Cursor = System.Windows.Forms.Cursors.Default;
			LabelCopyright.Font = new System.Drawing.Font("Calibri", 8.25f);
			LabelCopyright.ForeColor = System.Drawing.Color.Black;
			LabelCopyright.Location = new System.Drawing.Point(12, 264);
			LabelCopyright.Name = "LabelCopyright";
			LabelCopyright.RightToLeft = System.Windows.Forms.RightToLeft.No;
			LabelCopyright.Size = new System.Drawing.Size(375, 33);
			LabelCopyright.TabIndex = 0;
			LabelCopyright.Text = "Copyright";
			LabelCopyright.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			//SplashScreen
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.White;
			BackgroundImage = Common.Properties.Resources.Splash;
			BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			ClientSize = new System.Drawing.Size(399, 327);
			ControlBox = false;
			Controls.Add(Line1);
			Controls.Add(LabelStatus);
			Controls.Add(LabelVersion);
			Controls.Add(LabelCopyright);
			Cursor = System.Windows.Forms.Cursors.Default;
			Font = new System.Drawing.Font("Tahoma", 8.25f);
			ForeColor = System.Drawing.Color.Black;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			KeyPreview = true;
			Location = new System.Drawing.Point(475, 363);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SplashScreen";
			RightToLeft = System.Windows.Forms.RightToLeft.No;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			TopMost = true;
			ResumeLayout(false);

		}

	}
}
