namespace DORRALIO.NetworkCenter.Activator {
	using System;
	using System.Windows.Forms;

	public static class Program {
		[STAThread]
		private static void Main() {
			Application.Run(new MainForm());
		}
	}
}
