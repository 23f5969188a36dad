namespace DORRALIO.NetworkCenter.Activator {
	using System;
	using System.Net;
	using System.IO;
	using System.Drawing;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Configuration;
	using System.Windows.Forms;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Main window. Each action runs a system or Office script as a child process while the form is
	/// hidden, then shows the form again.
	/// </summary>
	public class MainForm : Form {
		private TextBox Message;
		private Button Button5;
		private Button Button4;
		private Button Button3;
		private Button Button2;
		private Button Button9;
		private Button Button10;
		private Button Button7;
		private Button Button6;
		private GroupBox GroupBox2;
		private Button Button8;
		private Button Button1;
		private GroupBox GroupBox1;
		private OpenFileDialog OpenFileDialog;
		private NotifyIcon NotifyIcon;
		private IContainer components = null;

		public MainForm() {
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			//
			// Prepare for activation
			//
			this.OpenFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			// The constructor runs after InitializeComponent, so this full path replaces the bare
			// designer file name. Button10 asks for the file if it is not there.
			this.OpenFileDialog.FileName = this.OpenFileDialog.InitialDirectory + @"\Microsoft Office\Office14\OSPP.VBS";
			//
			// Update time
			//
			ThreadPool.QueueUserWorkItem(delegate(object e) {
				// The clock sync runs on a pool thread so a slow or unreachable time server never
				// delays the window. Any exception is swallowed, which leaves the clock unchanged.
				try {
					IPEndPoint iep = new IPEndPoint(IPAddress.Parse(ConfigurationManager.AppSettings["TimeServer"]), 123);
					// The system clock is set in UTC. Passing local time would shift the clock by
					// the zone offset.
					DateTime now = NtpClient.GetNetworkTime(iep).ToUniversalTime();
					Win32.SystemTime st = new Win32.SystemTime(now);
					Win32.Kernel32.SetSystemTime(ref st);
				}
				catch {
					// Ignore all errors
				}
			});
			//
			// Run KMS service
			//
			if(Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >=6) {
				// Setting the KMS host is started but not awaited, so the form opens at once. 1688
				// is the standard KMS port.
				ThreadPool.QueueUserWorkItem(delegate(object e) {
					Process proc = new Process();
					proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
					proc.StartInfo.FileName = "slmgr.vbs";
					// //b runs the script in batch mode, so it shows no message boxes.
					proc.StartInfo.Arguments = "/skms 203.0.113.20:1688 //b";
					proc.Start();
				});
			}
			else {
				this.Button1.Enabled = false;
				this.Button2.Enabled = false;
				this.Button3.Enabled = false;
				this.Button4.Enabled = false;
				this.Button5.Enabled = false;
				this.Button6.Enabled = false;
				this.Button7.Enabled = false;
				this.Button8.Enabled = false;
				this.Button9.Enabled = false;
			}
		}

		private void Button1_Click(object sender, EventArgs e) {
			//
			// Activate by phone
			//
			this.Hide();
			Key2Form form = new Key2Form();
			form.ShowDialog();
			this.Show();
		}

		private void Button2_Click(object sender, EventArgs e) {
			//
			// Change product key
			//
			this.Hide();
			Key1Form form = new Key1Form();
			form.ShowDialog();
			this.Show();
		}

		private void Button3_Click(object sender, EventArgs e) {
			//
			// Activate OS by using KMS
			//
			this.Hide();
			// Only a KMS-client volume channel can be activated against the server. Every other
			// channel is refused.
			switch(Environment.OSVersion.GetOSChannel()) {
			case OSChannel.VOLUME_KMSCLIENT:
				DialogResult dr = MessageBox.Show("使用目前的序號啟用作業系統嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
				if(dr == DialogResult.Yes) {
					Process proc = new Process();
					proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
					proc.StartInfo.FileName = "slmgr.vbs";
					proc.StartInfo.Arguments = "/ato";
					proc.Start();
					proc.WaitForExit();
					proc.Dispose();
				}
				this.Show();
				break;
			default:
				MessageBox.Show("安裝的作業系統不是大量授權通道無法進行啟用。", "錯誤訊息", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Show();
				break;
			}
		}

		private void Button4_Click(object sender, EventArgs e) {
			//
			// Check the licensing
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("顯示詳細授權訊息嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/dlv";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button5_Click(object sender, EventArgs e) {
			//
			// Check the expire days
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("顯示授權截止時間嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/xpr";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button6_Click(object sender, EventArgs e) {
			//
			// Uninstall product key
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("卸除目前的金鑰序號嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/upk";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button7_Click(object sender, EventArgs e) {
			//
			// Protect OS registered key
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("刪除機碼中金鑰序號以防盜取嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/cpky";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button8_Click(object sender, EventArgs e) {
			//
			// Get install id
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("取得安裝序號用來電話啟用嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/dti";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button9_Click(object sender, EventArgs e) {
			//
			// Reset status rearm count to original setting
			//
			this.Hide();
			DialogResult dr = MessageBox.Show("重置授權訊息嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				proc.StartInfo.FileName = "slmgr.vbs";
				proc.StartInfo.Arguments = "/rearm";
				proc.Start();
				proc.WaitForExit();
				proc.Dispose();
			}
			this.Show();
		}

		private void Button10_Click(object sender, EventArgs e) {
			//
			// Activate office by using KMS
			//
			this.Hide();
			this.Message.Text = string.Empty;

			// If the default script is missing, the user picks it. Cancelling returns without
			// running anything.
			if(!File.Exists(this.OpenFileDialog.FileName)) {
				MessageBox.Show("無法找到辦公軟體啟動程式。", "警告訊息", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				if(this.OpenFileDialog.ShowDialog() != DialogResult.OK) {
					this.Show();
					return;
				}
			}

			DialogResult dr = MessageBox.Show("使用目前的序號啟用辦公軟體嗎？可能需要較長回應時間。", "警告訊息", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if(dr == DialogResult.Yes) {
				Process proc = new Process();
				// Only the bare file name is passed to cscript, so the script's folder must be the
				// working directory.
				proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(this.OpenFileDialog.FileName);
				proc.StartInfo.FileName = "cscript";
				// Output can only be redirected when UseShellExecute is false.
				proc.StartInfo.UseShellExecute = false;
				proc.StartInfo.RedirectStandardOutput = true;
				proc.StartInfo.RedirectStandardError = true;
				proc.StartInfo.CreateNoWindow = true;
				// Order matters: the host and port are set first so that /act contacts that
				// server.
				proc.StartInfo.Arguments = string.Format("\"{0}\" /sethst:203.0.113.20", this.OpenFileDialog.SafeFileName);
				proc.Start();
				// Both streams are read to their end before the wait, the error stream alongside, so
				// a script that fills a pipe is never left blocked and its errors are shown too.
				Task<string> error = proc.StandardError.ReadToEndAsync();
				// The same Process object is restarted with new arguments, and each step's output
				// is appended to the message box.
				this.Message.Text += proc.StandardOutput.ReadToEnd() + error.Result;
				proc.WaitForExit();
				proc.StartInfo.Arguments = string.Format("\"{0}\" /setprt:1688", this.OpenFileDialog.SafeFileName);
				proc.Start();
				error = proc.StandardError.ReadToEndAsync();
				this.Message.Text += proc.StandardOutput.ReadToEnd() + error.Result;
				proc.WaitForExit();
				proc.StartInfo.Arguments = string.Format("\"{0}\" /act", this.OpenFileDialog.SafeFileName);
				proc.Start();
				error = proc.StandardError.ReadToEndAsync();
				this.Message.Text += proc.StandardOutput.ReadToEnd() + error.Result;
				proc.WaitForExit();
				proc.Dispose();
				// Scrolls to the end so the latest output is visible.
				this.Message.SelectionStart = this.Message.Text.Length;
				this.Message.ScrollToCaret();
				this.Message.Refresh();
			}
			this.Show();
		}

		#region my code
		/// <summary>
		/// Minimizing hides the window to the tray. Double-clicking the notify icon restores it.
		/// </summary>
		private void MainForm_SizeChanged(object sender, EventArgs e) {
			if(this.WindowState == FormWindowState.Minimized) {
				this.Hide();
			}
		}

		private void NotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e) {
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if(disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.Button1 = new Button();
			this.Button10 = new Button();
			this.Button3 = new Button();
			this.Button9 = new Button();
			this.Button5 = new Button();
			this.Button4 = new Button();
			this.Button7 = new Button();
			this.Button6 = new Button();
			this.Button2 = new Button();
			this.Message = new TextBox();
			this.GroupBox2 = new GroupBox();
			this.Button8 = new Button();
			this.GroupBox1 = new GroupBox();
			this.OpenFileDialog = new OpenFileDialog();
			this.NotifyIcon = new NotifyIcon(this.components);
			this.GroupBox2.SuspendLayout();
			this.GroupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			// Button1
			//
			this.Button1.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button1.Location = new Point(210, 61);
			this.Button1.Name = "Button1";
			this.Button1.Size = new Size(95, 31);
			this.Button1.TabIndex = 4;
			this.Button1.Text = "使用電話啟用";
			this.Button1.UseVisualStyleBackColor = true;
			this.Button1.Click += new EventHandler(this.Button1_Click);
			//
			// Button10
			//
			this.Button10.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button10.Location = new Point(110, 61);
			this.Button10.Name = "Button10";
			this.Button10.Size = new Size(95, 31);
			this.Button10.TabIndex = 4;
			this.Button10.Text = "啟用辦公軟體";
			this.Button10.UseVisualStyleBackColor = true;
			this.Button10.Click += new EventHandler(this.Button10_Click);
			//
			// Button3
			//
			this.Button3.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button3.Location = new Point(10, 61);
			this.Button3.Name = "Button3";
			this.Button3.Size = new Size(95, 31);
			this.Button3.TabIndex = 4;
			this.Button3.Text = "啟用作業系統";
			this.Button3.UseVisualStyleBackColor = true;
			this.Button3.Click += new EventHandler(this.Button3_Click);
			//
			// Button9
			//
			this.Button9.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button9.Location = new Point(310, 61);
			this.Button9.Name = "Button9";
			this.Button9.Size = new Size(95, 31);
			this.Button9.TabIndex = 4;
			this.Button9.Text = "重置授權信息";
			this.Button9.UseVisualStyleBackColor = true;
			this.Button9.Click += new EventHandler(this.Button9_Click);
			//
			// Button5
			//
			this.Button5.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button5.Location = new Point(110, 99);
			this.Button5.Name = "Button5";
			this.Button5.Size = new Size(95, 31);
			this.Button5.TabIndex = 4;
			this.Button5.Text = "顯示截止日期";
			this.Button5.UseVisualStyleBackColor = true;
			this.Button5.Click += new EventHandler(this.Button5_Click);
			//
			// Button4
			//
			this.Button4.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button4.Location = new Point(10, 99);
			this.Button4.Name = "Button4";
			this.Button4.Size = new Size(95, 31);
			this.Button4.TabIndex = 4;
			this.Button4.Text = "顯示授權訊息";
			this.Button4.UseVisualStyleBackColor = true;
			this.Button4.Click += new EventHandler(this.Button4_Click);
			//
			// Button7
			//
			this.Button7.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button7.Location = new Point(310, 23);
			this.Button7.Name = "Button7";
			this.Button7.Size = new Size(95, 31);
			this.Button7.TabIndex = 4;
			this.Button7.Text = "防盜金鑰序號";
			this.Button7.UseVisualStyleBackColor = true;
			this.Button7.Click += new EventHandler(this.Button7_Click);
			//
			// Button6
			//
			this.Button6.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button6.Location = new Point(210, 23);
			this.Button6.Name = "Button6";
			this.Button6.Size = new Size(95, 31);
			this.Button6.TabIndex = 4;
			this.Button6.Text = "卸除金鑰序號";
			this.Button6.UseVisualStyleBackColor = true;
			this.Button6.Click += new EventHandler(this.Button6_Click);
			//
			// Button2
			//
			this.Button2.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button2.Location = new Point(110, 23);
			this.Button2.Name = "Button2";
			this.Button2.Size = new Size(95, 31);
			this.Button2.TabIndex = 4;
			this.Button2.Text = "更換金鑰序號";
			this.Button2.UseVisualStyleBackColor = true;
			this.Button2.Click += new EventHandler(this.Button2_Click);
			//
			// Message
			//
			this.Message.BorderStyle = BorderStyle.None;
			this.Message.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Message.Location = new Point(6, 19);
			this.Message.Multiline = true;
			this.Message.Name = "Message";
			this.Message.ReadOnly = true;
			this.Message.ScrollBars = ScrollBars.Horizontal;
			this.Message.Size = new Size(403, 118);
			this.Message.TabIndex = 0;
			//
			// GroupBox2
			//
			this.GroupBox2.Controls.Add(this.Button5);
			this.GroupBox2.Controls.Add(this.Button9);
			this.GroupBox2.Controls.Add(this.Button1);
			this.GroupBox2.Controls.Add(this.Button4);
			this.GroupBox2.Controls.Add(this.Button8);
			this.GroupBox2.Controls.Add(this.Button10);
			this.GroupBox2.Controls.Add(this.Button3);
			this.GroupBox2.Controls.Add(this.Button2);
			this.GroupBox2.Controls.Add(this.Button6);
			this.GroupBox2.Controls.Add(this.Button7);
			this.GroupBox2.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.GroupBox2.Location = new Point(12, 8);
			this.GroupBox2.Name = "GroupBox2";
			this.GroupBox2.Size = new Size(415, 143);
			this.GroupBox2.TabIndex = 1;
			this.GroupBox2.TabStop = false;
			this.GroupBox2.Text = "啟用工具";
			//
			// Button8
			//
			this.Button8.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.Button8.Location = new Point(10, 23);
			this.Button8.Name = "Button8";
			this.Button8.Size = new Size(95, 31);
			this.Button8.TabIndex = 4;
			this.Button8.Text = "取得金鑰序號";
			this.Button8.UseVisualStyleBackColor = true;
			this.Button8.Click += new EventHandler(this.Button8_Click);
			//
			// GroupBox1
			//
			this.GroupBox1.Controls.Add(this.Message);
			this.GroupBox1.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.GroupBox1.Location = new Point(12, 159);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new Size(415, 143);
			this.GroupBox1.TabIndex = 2;
			this.GroupBox1.TabStop = false;
			this.GroupBox1.Text = "啟用訊息";
			//
			// OpenFileDialog
			//
			this.OpenFileDialog.FileName = "OSPP.VBS";
			this.OpenFileDialog.Filter = "(*.vbs)|*.vbs";
			//
			// NotifyIcon
			//
			this.NotifyIcon.Icon = ((Icon)(resources.GetObject("NotifyIcon.Icon")));
			this.NotifyIcon.Text = "範例機關大量授權軟體啟用工具";
			this.NotifyIcon.Visible = true;
			this.NotifyIcon.MouseDoubleClick += new MouseEventHandler(this.NotifyIcon_MouseDoubleClick);
			//
			// MainForm
			//
			this.AutoScaleDimensions = new SizeF(7F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(438, 312);
			this.Controls.Add(this.GroupBox1);
			this.Controls.Add(this.GroupBox2);
			this.Font = new Font("微軟正黑體", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "範例機關大量授權軟體啟用工具 (程式設計：王小明)";
			this.SizeChanged += new EventHandler(this.MainForm_SizeChanged);
			this.GroupBox2.ResumeLayout(false);
			this.GroupBox1.ResumeLayout(false);
			this.GroupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
