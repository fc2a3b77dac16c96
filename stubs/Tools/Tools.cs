// Stand-in for the Tools library, which is not served: only the members that Trivia Retriever calls.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tools
{
	public enum DialogType { Error, OK, Exclamation, Information, Question }

	public static class Methods
	{
		/// <summary>
		/// True while the machine has a network connection other than loopback.
		/// </summary>
		public static bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

		/// <summary>
		/// This machine's IPv4 address as text, or empty when it has none.
		/// </summary>
		public static string IPAddress =>
			Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(Address => Address.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;
	}

	public static class Extensions
	{
		/// <summary>
		/// Awaits the task without coming back to the caller's (UI) context.
		/// </summary>
		public static async Task DontBlock(this Task Task) => await Task.ConfigureAwait(false);

		public static async Task<T> DontBlock<T>(this Task<T> Task) => await Task.ConfigureAwait(false);

		/// <summary>
		/// Awaits the task and writes the label and the time it took to the trace.
		/// </summary>
		public static async Task Clock(this Task Task, string Label)
		{
			Stopwatch Watch = Stopwatch.StartNew();
			await Task.ConfigureAwait(false);
			Trace.WriteLine($"{Label} : {Watch.Elapsed}");
		}

		/// <summary>
		/// Writes the message, stack trace and every inner exception into the file.
		/// </summary>
		public static void Log(this Exception Exception, FileInfo File)
		{
			StringBuilder Builder = new StringBuilder();
			for (Exception E = Exception; E != null; E = E.InnerException)
				Builder.AppendLine(E.GetType().FullName + ": " + E.Message).AppendLine(E.StackTrace);
			System.IO.File.AppendAllText(File.FullName, Builder.ToString());
		}

		/// <summary>
		/// Replaces each character that file names forbid with '_'.
		/// </summary>
		public static string ToFileSafeString(this string Text) =>
			new string(Text.Select(C => Path.GetInvalidFileNameChars().Contains(C) ? '_' : C).ToArray());

		public static string IfEmpty(this string Text, string Fallback) => string.IsNullOrEmpty(Text) ? Fallback : Text;

		/// <summary>
		/// Digits only, a card's length (13 to 19) and a valid Luhn check digit.
		/// </summary>
		public static bool IsValidCC(this string Number)
		{
			if (Number == null || Number.Length < 13 || Number.Length > 19 || !Number.All(C => C >= '0' && C <= '9'))
				return false;
			int Sum = 0;
			for (int i = 0; i < Number.Length; i++)
			{
				int Digit = Number[Number.Length - 1 - i] - '0';
				if (i % 2 == 1 && (Digit *= 2) > 9)
					Digit -= 9;
				Sum += Digit;
			}
			return Sum % 10 == 0;
		}
	}
}
