namespace DORRALIO.NetworkCenter.Activator {
	using System;
	using System.Net;
	using System.Net.Sockets;

	/// <summary>
	/// Simple network time (SNTP) client over UDP.
	/// </summary>
	public static class NtpClient {
		/// <summary>
		/// Sends one client request and returns the server's transmit timestamp in local time.
		/// </summary>
		public static DateTime GetNetworkTime(IPEndPoint endPoint) {
			byte[] data = new byte[48];
			// Leap indicator 0, version 3, mode 3 (client)
			data[0] = 0x1B;
			using(Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp)) {
				socket.ReceiveTimeout = 5000;
				socket.Connect(endPoint);
				socket.Send(data);
				socket.Receive(data);
			}
			// The transmit timestamp starts at byte 40: seconds since 1900, then the fraction of a
			// second, both big-endian.
			ulong seconds = (ulong)data[40] << 24 | (ulong)data[41] << 16 | (ulong)data[42] << 8 | data[43];
			ulong fraction = (ulong)data[44] << 24 | (ulong)data[45] << 16 | (ulong)data[46] << 8 | data[47];
			ulong milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
			return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
		}
	}
}
