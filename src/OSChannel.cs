namespace DORRALIO.NetworkCenter.Activator {
	using System;
	using System.Diagnostics;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Licence channels that the licensing script names. UNKNOWN stands for an answer that names
	/// none of them.
	/// </summary>
	public enum OSChannel {
		UNKNOWN,
		RETAIL,
		OEM_DM,
		OEM_SLP,
		OEM_COA_NSLP,
		OEM_COA_SLP,
		VOLUME_KMSCLIENT,
		VOLUME_KMS,
		VOLUME_MAK,
		TIMEBASED_EVAL
	}

	public static class OSChannelExtensions {
		/// <summary>
		/// Reads the channel of the installed licence from the Description line of slmgr.vbs /dli,
		/// which ends with "..., CHANNEL channel".
		/// </summary>
		public static OSChannel GetOSChannel(this OperatingSystem os) {
			Process proc = new Process();
			proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
			proc.StartInfo.FileName = "cscript";
			proc.StartInfo.Arguments = "//nologo slmgr.vbs /dli";
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.RedirectStandardOutput = true;
			proc.StartInfo.CreateNoWindow = true;
			proc.Start();
			string output = proc.StandardOutput.ReadToEnd();
			proc.WaitForExit();
			proc.Dispose();
			Match match = Regex.Match(output, @"^Description:.*, (\w+) channel\r?$", RegexOptions.Multiline);
			OSChannel channel;
			if(match.Success && Enum.TryParse(match.Groups[1].Value, out channel) && Enum.IsDefined(typeof(OSChannel), channel)) {
				return channel;
			}
			return OSChannel.UNKNOWN;
		}
	}
}
