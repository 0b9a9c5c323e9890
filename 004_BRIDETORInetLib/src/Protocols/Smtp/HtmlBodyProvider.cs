using System;
using BRIDETOR.InetLib.Html;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
	/// <summary>
	/// Create HTML body part as an alternative view
	/// </summary>
	public class HtmlBodyProvider : IAlternateViewProvider
	{
		HtmlDocument htmlBody;
		List<LinkedResource> linkedResources;

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlBodyProvider"/> class.
		/// </summary>
		public HtmlBodyProvider()
		{
			Clear();
		}

		public HtmlDocument Document
		{
			get { return htmlBody; }
		}

		/// <summary>
		/// Is HTML body empty ?
		/// </summary>
		public bool IsEmpty
		{
			get { return htmlBody.IsEmpty; }
		}

		/// <summary>
		/// Clear all content
		/// </summary>
		public void Clear()
		{
			htmlBody = new HtmlDocument();
			linkedResources = new List<LinkedResource>();
		}

		/// <summary>
		/// Add content from specific HTML body provider to this body provider
		/// </summary>
		/// <param name="htmlSrc">Source HTML provider</param>
		public void MergeHtmlDocument(HtmlBodyProvider htmlSrc)
		{
			// The same LinkedResource objects are added, so both providers then share each
			// resource and its stream.
			htmlBody.MergeHtmlDocument(htmlSrc.htmlBody);
			foreach (LinkedResource linkedResource in htmlSrc.linkedResources)
				linkedResources.Add(linkedResource);
		}

		public string AddLinkedResource(string path)
		{
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs);
			// The whole file is read into memory. Closing the reader also closes the file stream.
			byte[] fileData = br.ReadBytes((int)fs.Length);
			br.Close();
			return AddLinkedResource(Path.GetFileName(path), fileData);
		}

		public string AddLinkedResource(string fileName, byte[] fileData)
		{
			// The stream is left open because the LinkedResource reads it only when the message is
			// written.
			MemoryStream stream = new MemoryStream(fileData);
			ContentType headerType = new ContentType(MimeSolver.FindDataContentType(fileName, fileData));
			headerType.Name = fileName;
			LinkedResource linkedResource = new LinkedResource(stream, headerType);
			// Set here because Mono, unlike .NET, gives no content id of its own.
			linkedResource.ContentId = Guid.NewGuid().ToString();
			linkedResources.Add(linkedResource);
			// This content id is what WriteImageRes expects, giving a "cid:" image source.
			return linkedResource.ContentId;
		}

		public void WriteImageRes(string imageResId)
		{
			string url = string.Format("cid:{0}", imageResId);
			htmlBody.WriteImageUrl(url);
		}

		/// <summary>
		/// Add all linked resources to specified alternate view
		/// </summary>
		/// <param name="htmlView"></param>
		private void CompileLinkedResources(AlternateView htmlView)
		{
			foreach (LinkedResource linkedResource in linkedResources)
			{
				htmlView.LinkedResources.Add(linkedResource);
			}
		}

		public AlternateView GetAlternateView(Encoding enc)
		{
			// This sets the charset on the document itself, so the meta tag matches enc and the
			// value stays after the call.
			htmlBody.CharsetEncoding = enc;
			string body = htmlBody.ToString();
			AlternateView alterView = AlternateView.CreateAlternateViewFromString(body, enc, MediaTypeNames.Text.Html);
			alterView.TransferEncoding = TransferEncoding.QuotedPrintable;
			CompileLinkedResources(alterView);
			return alterView;
		}
	}
}
