// Stand-in for the e-mail service the game's CrashReporter sends through (not here); it keeps each message and sends nothing (no network).
using System.Collections.Generic;

namespace CrashMail
{
	public static class MailService
	{
		public static readonly List<KeyValuePair<string, string>> Sent = new List<KeyValuePair<string, string>>();

		public static void Send(string subject, string body)
		{
			Sent.Add(new KeyValuePair<string, string>(subject, body));
		}
	}
}
