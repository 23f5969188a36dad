namespace DORRALIO.NetworkCenter.Activator.Tests {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Windows.Forms;
	using NUnit.Framework;

	/// <summary>
	/// Runs the program's jobs against the stand-ins in stubs/, which the test command puts on PATH.
	/// Each test gets its own stand-in state folder; message boxes are answered by a timer.
	/// </summary>
	[TestFixture, RequiresSTA]
	public class MainFormTests {
		private string state;
		private Timer timer;
		private List<string> captions;

		[SetUp]
		public void SetUp() {
			this.state = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(this.state);
			Environment.SetEnvironmentVariable("STUB_STATE", this.state);
			this.captions = new List<string>();
		}

		[TearDown]
		public void TearDown() {
			if(this.timer != null) {
				this.timer.Dispose();
			}
			Directory.Delete(this.state, true);
		}

		private static T Field<T>(object target, string name) {
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static void Call(object target, string name, params object[] args) {
			target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		private static void Click(MainForm form, string button) {
			Call(form, button + "_Click", form, EventArgs.Empty);
		}

		/// <summary>
		/// Starts a timer that, each time a new window opens on top, hands it to the next step.
		/// </summary>
		private void Answer(params Action<Form>[] steps) {
			Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
			Form last = null;
			Timer timer = this.timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
				if(top == null || top == last) {
					return;
				}
				last = top;
				this.captions.Add(top.Text);
				if(queue.Count == 1) {
					timer.Stop();
				}
				queue.Dequeue()(top);
			};
			timer.Start();
		}

		private static Action<Form> Reply(DialogResult result) {
			return form => form.DialogResult = result;
		}

		private static Action<Form> Type(string text) {
			return form => {
				Field<TextBox>(form, "Key").Text = text;
				Field<Button>(form, "OK").PerformClick();
			};
		}

		private string[] Calls() {
			string log = Path.Combine(this.state, "calls.log");
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		[Test]
		public void StartOpensTheWindowWithOnlyButton10EnabledOffWindows() {
			MainForm opened = null;
			this.timer = new Timer();
			this.timer.Tick += delegate {
				opened = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
				if(opened != null) {
					this.timer.Stop();
					Assert.IsTrue(Field<NotifyIcon>(opened, "NotifyIcon").Visible);
					for(int i = 1; i <= 9; i++) {
						Assert.IsFalse(Field<Button>(opened, "Button" + i).Enabled, "Button" + i);
					}
					Assert.IsTrue(Field<Button>(opened, "Button10").Enabled);
					opened.Close();
				}
			};
			this.timer.Start();
			typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
			Assert.IsNotNull(opened);
			Assert.IsEmpty(this.Calls());
		}

		[Test]
		public void MinimizingHidesToTheTrayAndDoubleClickRestores() {
			using(MainForm form = new MainForm()) {
				// With no window manager under Xvfb, a window is minimized only when it opens so.
				form.WindowState = FormWindowState.Minimized;
				form.Show();
				Application.DoEvents();
				Assert.IsFalse(form.Visible);
				Call(form, "NotifyIcon_MouseDoubleClick", form, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.IsTrue(form.Visible);
				Assert.AreEqual(FormWindowState.Normal, form.WindowState);
			}
		}

		[Test]
		public void NetworkTimeComesFromTheTimeServerInLocalTime() {
			DateTime time = NtpClient.GetNetworkTime(new IPEndPoint(IPAddress.Loopback, 123));
			Assert.AreEqual(DateTimeKind.Local, time.Kind);
			Assert.That(time, Is.EqualTo(DateTime.Now).Within(TimeSpan.FromSeconds(5)));
		}

		[Test]
		public void ChangeKeyRunsIpkWithTheTypedKeyAndCancelRunsNothing() {
			using(MainForm form = new MainForm()) {
				this.Answer(keyForm => Field<Button>(keyForm, "Cancel").PerformClick());
				Click(form, "Button2");
				Assert.IsEmpty(this.Calls());
				this.Answer(Type("ABCDE-12345-\"FGHIJ-67890-KLMNO"));
				Click(form, "Button2");
				this.Answer(Type(""));
				Click(form, "Button2");
				Assert.AreEqual(new[] { "slmgr.vbs /ipk ABCDE-12345-FGHIJ-67890-KLMNO", "slmgr.vbs /ipk " }, this.Calls());
				Assert.AreEqual("ABCDE-12345-FGHIJ-67890-KLMNO\n", File.ReadAllText(Path.Combine(this.state, "key")));
				Assert.IsFalse(Application.OpenForms.OfType<Key1Form>().Any());
			}
		}

		[Test]
		public void PhoneActivationRunsAtpWithTheTypedId() {
			using(MainForm form = new MainForm()) {
				this.Answer(Type("\"123456-789012\""));
				Click(form, "Button1");
				Assert.AreEqual(new[] { "slmgr.vbs /atp 123456-789012" }, this.Calls());
			}
		}

		[Test]
		public void ActivateWindowsRunsAtoOnlyOnTheKmsClientChannel() {
			File.WriteAllText(Path.Combine(this.state, "key"), "ABCDE-12345-FGHIJ-67890-KLMNO");
			using(MainForm form = new MainForm()) {
				this.Answer(Reply(DialogResult.OK));
				Click(form, "Button3");
				Assert.AreEqual(new[] { "錯誤訊息" }, this.captions);
				Assert.AreEqual(new[] { "slmgr.vbs /dli" }, this.Calls());

				File.WriteAllText(Path.Combine(this.state, "channel"), "VOLUME_KMSCLIENT");
				this.Answer(Reply(DialogResult.Yes));
				Click(form, "Button3");
				Assert.AreEqual(new[] { "錯誤訊息", "警告訊息" }, this.captions);
				Assert.AreEqual(new[] { "slmgr.vbs /dli", "slmgr.vbs /dli", "slmgr.vbs /ato" }, this.Calls());
			}
		}

		[Test]
		public void ChannelIsUnknownWhereTheScriptNamesNoListedOne() {
			Assert.AreEqual(OSChannel.UNKNOWN, Environment.OSVersion.GetOSChannel());
			File.WriteAllText(Path.Combine(this.state, "key"), "ABCDE-12345-FGHIJ-67890-KLMNO");
			File.WriteAllText(Path.Combine(this.state, "channel"), "VOLUME_KMS_R2_B");
			Assert.AreEqual(OSChannel.UNKNOWN, Environment.OSVersion.GetOSChannel());
			File.WriteAllText(Path.Combine(this.state, "channel"), "VOLUME_MAK");
			Assert.AreEqual(OSChannel.VOLUME_MAK, Environment.OSVersion.GetOSChannel());
		}

		[Test, Timeout(30000)]
		public void ActivateOfficeShowsTheOutputOfAllThreeSteps() {
			using(MainForm form = new MainForm()) {
				OpenFileDialog dialog = Field<OpenFileDialog>(form, "OpenFileDialog");
				dialog.FileName = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/OSPP.VBS"));
				this.Answer(Reply(DialogResult.Yes));
				Click(form, "Button10");
				string text = Field<TextBox>(form, "Message").Text;
				StringAssert.Contains("KMS host 203.0.113.20.", text);
				StringAssert.Contains("KMS port 1688.", text);
				StringAssert.Contains("activation through KMS host 203.0.113.20:1688 failed", text);
				Assert.AreEqual(new[] { "OSPP.VBS /sethst:203.0.113.20", "OSPP.VBS /setprt:1688", "OSPP.VBS /act" }, this.Calls());

				// More output, on either stream, than a pipe holds must not stop the script.
				dialog.FileName = Path.Combine(this.state, "OSPP.VBS");
				File.WriteAllText(dialog.FileName, "[ $1 = /act ] || exit; seq 13000; seq 13000 >&2");
				this.Answer(Reply(DialogResult.Yes));
				Click(form, "Button10");
				StringAssert.EndsWith("\n12999\n13000\n", Field<TextBox>(form, "Message").Text);
			}
		}

		[Test]
		public void ActivateOfficeRunsNothingWhenTheMissingScriptIsNotChosen() {
			using(MainForm form = new MainForm()) {
				this.Answer(Reply(DialogResult.OK), Reply(DialogResult.Cancel));
				Click(form, "Button10");
				Assert.AreEqual(2, this.captions.Count);
				Assert.IsEmpty(this.Calls());
			}
		}

		[Test]
		public void LicensingButtonsRunTheirOwnOptionAfterYesOnly() {
			string[][] buttons = {
				new[] { "Button4", "/dlv" }, new[] { "Button5", "/xpr" }, new[] { "Button6", "/upk" },
				new[] { "Button7", "/cpky" }, new[] { "Button8", "/dti" }, new[] { "Button9", "/rearm" }
			};
			using(MainForm form = new MainForm()) {
				foreach(string[] button in buttons) {
					this.Answer(Reply(DialogResult.No));
					Click(form, button[0]);
					this.Answer(Reply(DialogResult.Yes));
					Click(form, button[0]);
					Assert.AreEqual("slmgr.vbs " + button[1], this.Calls().Last(), button[0]);
				}
				Assert.AreEqual(buttons.Length, this.Calls().Length);
			}
		}
	}
}
