/*
 * Defines the time-list editor: a fixed-size, centred dialog whose public multiline text box is
 * read back by the caller once OK is pressed. OK closes the dialog with an OK result, and Cancel
 * or Escape closes it with a Cancel result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PPTimer
{
	/// <summary>
	/// The editor of the "Set time" list: one time a line; MainForm reads the text back on OK.
	/// </summary>
	public class TimeEditor : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox TimesTextBox;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelButton1;

		public TimeEditor()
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
			this.TimesTextBox = new System.Windows.Forms.TextBox();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelButton1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TimesTextBox
			// 
			this.TimesTextBox.AcceptsReturn = true;
			this.TimesTextBox.Location = new System.Drawing.Point(12, 12);
			this.TimesTextBox.Multiline = true;
			this.TimesTextBox.Name = "TimesTextBox";
			this.TimesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.TimesTextBox.Size = new System.Drawing.Size(160, 200);
			this.TimesTextBox.TabIndex = 0;
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(12, 222);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(75, 23);
			this.OkButton.TabIndex = 1;
			this.OkButton.Text = "OK";
			// 
			// CancelButton1
			// 
			this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton1.Location = new System.Drawing.Point(97, 222);
			this.CancelButton1.Name = "CancelButton1";
			this.CancelButton1.Size = new System.Drawing.Size(75, 23);
			this.CancelButton1.TabIndex = 2;
			this.CancelButton1.Text = "Cancel";
			// 
			// TimeEditor
			// 
			this.CancelButton = this.CancelButton1;
			this.ClientSize = new System.Drawing.Size(184, 257);
			this.Controls.Add(this.TimesTextBox);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.CancelButton1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TimeEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit times (m:ss, one a line)";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
