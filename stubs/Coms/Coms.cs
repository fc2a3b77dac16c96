// Stand-in for the Coms library, which is not served: mail and FTP as Trivia Retriever calls them.
// Email stands in for the mail server too: each message is delivered as an .eml file into a pickup folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Coms
{
	public sealed class Email : IDisposable
	{
		private static Email _Instance;

		public static Email Instance => _Instance ?? (_Instance = new Email());

		/// <summary>
		/// Where the messages are delivered: Documents\Trivia Retriever\Outbox.
		/// </summary>
		public static string PickupFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Trivia Retriever", "Outbox");

		public async Task SendMailAsync(MailMessage Message)
		{
			Directory.CreateDirectory(PickupFolder);
			using (SmtpClient Client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = PickupFolder })
				await Client.SendMailAsync(Message).ConfigureAwait(false);
		}

		public void Dispose() => _Instance = null;
	}

	public static class FTP
	{
		public static string Username { get; set; }
		public static string Password { get; set; }

		/// <summary>
		/// Host and base path, without the scheme.
		/// </summary>
		public static string FtpUrl { get; set; }

		/// <summary>
		/// The names under ftp://FtpUrl/Path, read at once.
		/// </summary>
		public static List<string> DirectoryList(string Path)
		{
			List<string> Names = new List<string>();
			using (WebResponse Response = Request(Path, WebRequestMethods.Ftp.ListDirectory).GetResponse())
			using (StreamReader Reader = new StreamReader(Response.GetResponseStream()))
				for (string Line = Reader.ReadLine(); Line != null; Line = Reader.ReadLine())
					if (Line.Length > 0)
						Names.Add(Line);
			return Names;
		}

		/// <summary>
		/// Downloads ftp://FtpUrl/RemotePath into LocalFolder\FileName.
		/// </summary>
		public static void GetFile(string RemotePath, string LocalFolder, string FileName)
		{
			using (WebResponse Response = Request(RemotePath, WebRequestMethods.Ftp.DownloadFile).GetResponse())
			using (Stream Remote = Response.GetResponseStream())
			using (FileStream Local = File.Create(System.IO.Path.Combine(LocalFolder, FileName)))
				Remote.CopyTo(Local);
		}

		private static WebRequest Request(string Path, string Method)
		{
			WebRequest Request = WebRequest.Create("ftp://" + FtpUrl.TrimEnd('/') + "/" + Path.TrimStart('/'));
			Request.Method = Method;
			Request.Credentials = new NetworkCredential(Username, Password);
			return Request;
		}
	}
}
