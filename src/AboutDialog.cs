/*
 * Defines the About box: a fixed-size, centred dialog with a bold title label, a public build
 * label for the caller to fill in, and one OK button. Because that button is both the accept and
 * the cancel button, Enter and Escape both close the dialog with an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PPTimer
{
	/// <summary>
	/// The About box: the program's title and the build line that MainForm fills in.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label TitleLabel;
		public System.Windows.Forms.Label BuildLabel;
		private System.Windows.Forms.Button OkButton;

		public AboutDialog()
		{
			this.InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TitleLabel = new System.Windows.Forms.Label();
			this.BuildLabel = new System.Windows.Forms.Label();
			this.OkButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TitleLabel
			// 
			this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.TitleLabel.Location = new System.Drawing.Point(12, 12);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new System.Drawing.Size(260, 24);
			this.TitleLabel.TabIndex = 0;
			this.TitleLabel.Text = "Pocket Presentation Timer";
			// 
			// BuildLabel
			// 
			this.BuildLabel.Location = new System.Drawing.Point(12, 44);
			this.BuildLabel.Name = "BuildLabel";
			this.BuildLabel.Size = new System.Drawing.Size(260, 20);
			this.BuildLabel.TabIndex = 1;
			this.BuildLabel.Text = "Build";
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(197, 76);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(75, 23);
			this.OkButton.TabIndex = 2;
			this.OkButton.Text = "OK";
			// 
			// AboutDialog
			// 
			this.AcceptButton = this.OkButton;
			this.CancelButton = this.OkButton;
			this.ClientSize = new System.Drawing.Size(284, 111);
			this.Controls.Add(this.TitleLabel);
			this.Controls.Add(this.BuildLabel);
			this.Controls.Add(this.OkButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
