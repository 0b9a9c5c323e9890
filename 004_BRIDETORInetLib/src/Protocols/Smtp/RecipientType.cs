/*
 * Mail recipient kinds To, Cc and Bcc, with rtTo equal to zero.
 */
namespace BRIDETOR.InetLib.Protocols.Smtp
{
	public enum RecipientType { rtTo = 0, rtCc, rtBcc }
}
