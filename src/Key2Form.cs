namespace DORRALIO.NetworkCenter.Activator {
	using System;
	using System.Drawing;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class Key2Form : Form {
		private Button OK;
		private Button Cancel;
		private TextBox Key;
		private IContainer components = null;

		public Key2Form() {
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
		}

		/// <summary>
		/// /atp takes the confirmation ID for phone activation. Double quotes are stripped so the
		/// text cannot end the quoted argument early. An empty box still runs the command.
		/// </summary>
		private void OK_Click(object sender, EventArgs e) {
			this.Hide();
			Process proc = new Process();
			proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
			proc.StartInfo.FileName = "slmgr.vbs";
			proc.StartInfo.Arguments = "/atp \"" + this.Key.Text.Replace("\"", string.Empty) + "\"";
			proc.Start();
			proc.WaitForExit();
			proc.Dispose();
			this.Close();
		}

		private void Cancel_Click(object sender, EventArgs e) {
			this.Close();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Key2Form));
			this.OK = new Button();
			this.Cancel = new Button();
			this.Key = new TextBox();
			this.SuspendLayout();
			//
			// OK
			//
			this.OK.Location = new Point(33, 70);
			this.OK.Name = "OK";
			this.OK.Size = new Size(94, 23);
			this.OK.TabIndex = 0;
			this.OK.Text = "確定";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new EventHandler(this.OK_Click);
			//
			// Cancel
			//
			this.Cancel.Location = new Point(188, 70);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new Size(94, 23);
			this.Cancel.TabIndex = 0;
			this.Cancel.Text = "取消";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new EventHandler(this.Cancel_Click);
			//
			// Key
			//
			this.Key.Location = new Point(12, 24);
			this.Key.Name = "Key";
			this.Key.Size = new Size(301, 22);
			this.Key.TabIndex = 1;
			//
			// Key2Form
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(325, 108);
			this.Controls.Add(this.Key);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Key2Form";
			this.Text = "輸入金鑰序號";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
