namespace DORRALIO.NetworkCenter.Activator.Win32 {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The Windows SYSTEMTIME structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SystemTime {
		public ushort Year;
		public ushort Month;
		public ushort DayOfWeek;
		public ushort Day;
		public ushort Hour;
		public ushort Minute;
		public ushort Second;
		public ushort Milliseconds;

		public SystemTime(DateTime time) {
			this.Year = (ushort)time.Year;
			this.Month = (ushort)time.Month;
			this.DayOfWeek = (ushort)time.DayOfWeek;
			this.Day = (ushort)time.Day;
			this.Hour = (ushort)time.Hour;
			this.Minute = (ushort)time.Minute;
			this.Second = (ushort)time.Second;
			this.Milliseconds = (ushort)time.Millisecond;
		}
	}

	public static class Kernel32 {
		/// <summary>
		/// Sets the system clock; the time is in UTC.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetSystemTime(ref SystemTime time);
	}
}
