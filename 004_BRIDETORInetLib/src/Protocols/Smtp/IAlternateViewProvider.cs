/*
 * Contract for objects that produce a mail AlternateView in a given text encoding.
 */
using System.Text;
using System.Net.Mail;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
	public interface IAlternateViewProvider
	{
		AlternateView GetAlternateView(Encoding enc);
	}
}
