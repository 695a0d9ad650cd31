using UnityEngine;

/// <summary>
/// Sends a crash report (built by OptionsInitializer) through the mail service. kind is "Error" or
/// "Exception".
/// </summary>
public static class CrashReporter
{
	public static void SendEmail(string body, string kind)
	{
		CrashMail.MailService.Send(kind + " report, version " + Application.version, body);
	}
}
