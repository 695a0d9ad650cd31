// Stand-in for the e-mail service the game's CrashReporter sends through (not here); it keeps each message and sends nothing (no network),
// printing one line for each message it would send. The game names no recipient, so the line says so.
using System;
using System.Collections.Generic;

namespace CrashMail
{
	public static class MailService
	{
		public static readonly List<KeyValuePair<string, string>> Sent = new List<KeyValuePair<string, string>>();

		public static void Send(string subject, string body)
		{
			Sent.Add(new KeyValuePair<string, string>(subject, body));
			Console.WriteLine("Mail to (no recipient given): " + subject);
		}
	}
}
