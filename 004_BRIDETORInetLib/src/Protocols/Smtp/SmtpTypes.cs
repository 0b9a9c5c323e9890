/*
 * Holds SMTP server, authentication and SSL settings and turns them into a configured SmtpClient.
 * CreateSmtpClient returns null unless IsValid passes, sets credentials to match the chosen
 * authentication type and, when SSL is on, installs this instance's certificate check as the
 * process-wide ServicePointManager callback. That check accepts a certificate that has no policy
 * errors, or any certificate when IgnoreSSLCertificateErrors is set, and otherwise throws.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
	/// <summary>
	/// atCurrentUser sends the credentials of the running process, not a stored user name and
	/// password.
	/// </summary>
	public enum SmtpAuthenticationType { atNone = 0, atUserPassword, atUserDomainPassword, atCurrentUser }

	public class SmtpConnectionParams {
		private string smtpServer;
		private int smtpPort;
		private SmtpAuthenticationType authType;
		private string authUser;
		private string authDomain;
		private string authPass;
		private bool enableSSL;
		private bool ignoreSSLCertificateErrors;
		
		/// <summary>
		/// The defaults are port 25 with no authentication and no SSL. The server starts empty, so
		/// a new instance fails IsValid until SmtpServer is set.
		/// </summary>
		public SmtpConnectionParams() {
			smtpServer = "";
			smtpPort = 25;
			authType = SmtpAuthenticationType.atNone;
			authUser = "";
			authDomain = "";
			authPass = "";
			enableSSL = false;
			ignoreSSLCertificateErrors = false;
		}
		
		public string SmtpServer {
			get {
				return smtpServer;
			}
			set {
				smtpServer = value;
			}
		}
		public int SmtpPort {
			get {
				return smtpPort;
			}
			set {
				smtpPort = value;
			}
		}
		public SmtpAuthenticationType AuthType {
			get {
				return authType;
			}
			set {
				authType = value;
			}
		}
		public string AuthUser {
			get {
				return authUser;
			}
			set {
				authUser = value;
			}
		}
		public string AuthDomain {
			get {
				return authDomain;
			}
			set {
				authDomain = value;
			}
		}
		public string AuthPass {
			get {
				return authPass;
			}
			set {
				authPass = value;
			}
		}
		public bool EnableSSL {
			get {
				return enableSSL;
			}
			set {
				enableSSL = value;
			}
		}
		/// <summary>
		/// Ignores SSL certificate errors. Use with caution!
		/// See http://msdn.microsoft.com/en-us/library/office/dd633677%28v=exchg.80%29.aspx
		/// </summary>
		public bool IgnoreSSLCertificateErrors {
			get {
				return ignoreSSLCertificateErrors;
			}
			set {
				ignoreSSLCertificateErrors = value;
			}
		}
		
		/// <summary>
		/// The server must be non-empty and the port nonzero. atUserPassword also needs a user, and
		/// atUserDomainPassword needs a user and a domain. The password is never checked, and
		/// atNone and atCurrentUser need nothing more.
		/// </summary>
		public bool IsValid {
			get {
				if (string.IsNullOrEmpty(smtpServer) || smtpPort == 0) {
					return false;
				}
				switch (authType) {
					case SmtpAuthenticationType.atUserPassword:
						if (string.IsNullOrEmpty(authUser)) {
							return false;
						}
						break;
						
					case SmtpAuthenticationType.atUserDomainPassword:
						if (string.IsNullOrEmpty(authUser) || string.IsNullOrEmpty(authDomain)) {
							return false;
						}
						break;
						
				}
				return true;
			}
		}

		/// <summary>
		/// Callers must handle a null result, which is what invalid settings produce instead of an
		/// exception.
		/// </summary>
		internal SmtpClient CreateSmtpClient() {
			if (!IsValid)
				return null;

			SmtpClient smtpCl;

			try {
				smtpCl = new SmtpClient(smtpServer, smtpPort);
			} catch (System.Security.SecurityException e) {
				// A SecurityException from the constructor is wrapped so the message explains the
				// permission requirement for ports other than 25.
				throw new ApplicationException("Unable to create SmptClient due to missing permissions. If you are using a port other than 25 for your email server, SmtpPermission has to be explicitly added in Medium Trust.", e);
			}
			
			// SmtpClient links UseDefaultCredentials and Credentials. So UseDefaultCredentials is
			// set to false before explicit credentials are assigned, and Credentials is cleared
			// before UseDefaultCredentials becomes true; reversing either order could overwrite
			// the intended choice.
			switch (authType) {
				case SmtpAuthenticationType.atNone:
					smtpCl.UseDefaultCredentials = false;
					smtpCl.Credentials = null;
					break;
					
				case SmtpAuthenticationType.atUserPassword:
					smtpCl.UseDefaultCredentials = false;
					smtpCl.Credentials = new NetworkCredential(authUser, authPass);
					break;
					
				case SmtpAuthenticationType.atUserDomainPassword:
					smtpCl.UseDefaultCredentials = false;
					smtpCl.Credentials = new NetworkCredential(authUser, authPass, authDomain);
					break;
					
				case SmtpAuthenticationType.atCurrentUser:
					smtpCl.Credentials = null;
					smtpCl.UseDefaultCredentials = true;
					break;
			}

			smtpCl.EnableSsl = enableSSL;
			if (enableSSL) {
				// Handler for remote certificate validation
				// from http://msdn.microsoft.com/en-us/library/office/dd633677%28v=exchg.80%29.aspx
				// SmtpClient has no callback of its own: MailSender.SendMail puts the previous one back
				// after the send.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidation);
			}

			return smtpCl;
		}

		/// <summary>
		/// Validates the SSL cert. Validation errors are ignored only when
		/// <see cref="IgnoreSSLCertificateErrors"/> is set; otherwise an invalid certificate throws.
		/// </summary>
		/// <returns>Whether to accept the certificate.</returns>
		public bool RemoteCertificateValidation(
			object sender, X509Certificate certificate, X509Chain chain,
			SslPolicyErrors sslPolicyErrors) 
		{
			if (IgnoreSSLCertificateErrors) {
				return true; // Always accept 
			}
			// When the ignore flag is off, only a certificate with no SSL policy errors at all is
			// accepted.
			if (sslPolicyErrors == SslPolicyErrors.None) {
				return true;
			}
			else { 
				// Errors are reported by throwing rather than by returning false, and the message
				// includes the certificate, the chain and the policy errors.
				throw new ApplicationException(string.Format("The remote certificate is invalid [{2}]. [Certificate={0}] [Chain={1}]", certificate, chain, sslPolicyErrors)); 
			}
		} 
	} 	
}
