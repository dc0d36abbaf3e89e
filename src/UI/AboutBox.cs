using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CalvaVan.AlphaBetter.ColorExpansion.UI
{
	/// <summary>
	/// About dialog: program name, version and copyright
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Button buttonOK;

		public AboutBox()
		{
			// The designer code must run first, because it creates the labels that the next lines
			// fill.
			InitializeComponent();
			labelProduct.Text = Application.ProductName;
			labelVersion.Text = "Version " + typeof(AboutBox).Assembly.GetName().Version;
			labelCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
				typeof(AboutBox).Assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
		}

		private void InitializeComponent()
		{
			this.labelProduct = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.labelProduct.Location = new System.Drawing.Point(16, 16);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(256, 16);
			this.labelProduct.TabIndex = 0;
			this.labelVersion.Location = new System.Drawing.Point(16, 40);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(256, 16);
			this.labelVersion.TabIndex = 1;
			this.labelCopyright.Location = new System.Drawing.Point(16, 64);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(256, 16);
			this.labelCopyright.TabIndex = 2;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.Location = new System.Drawing.Point(200, 96);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(72, 24);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "&OK";
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(288, 136);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelProduct,
																		  this.labelVersion,
																		  this.labelCopyright,
																		  this.buttonOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
	}
}
