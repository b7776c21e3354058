/*
 * SMTP progress codes 0–13 in pairs: even means under way and the next odd value done, as
 * SmtpSendingRecipients 6 then SmtpRecipientsSent 7.
 */
using Beldevia.Smtp;

namespace Beldevia.Smtp
{
	public enum EnumSmtpOperationCode
	{
		SmtpConnectionClosed = 13,
		SmtpClosingConnection = 12,
		SmtpNOOPSent = 11,
		SmtpSendingNOOP = 10,
		SmtpMessageDataSent = 9,
		SmtpSendingMessageData = 8,
		SmtpRecipientsSent = 7,
		SmtpSendingRecipients = 6,
		SmtpSenderIntroduced = 5,
		SmtpIntroducingSender = 4,
		SmtpAuthenticated = 3,
		SmtpAuthenticating = 2,
		SmtpConnectedToServer = 1,
		SmtpConnectingToServer = 0,
	}
}
