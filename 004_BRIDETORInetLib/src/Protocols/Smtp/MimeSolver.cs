/*
 * Finds a MIME type for a file or byte buffer. It first maps the file extension to a type, then
 * asks the Windows urlmon FindMimeFromData function to sniff up to 256 bytes, offering the
 * extension type as its proposal. If the native call fails in any way, the extension-based type is
 * returned instead.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
	public static class MimeSolver
	{
		/// <summary>
		/// Tells FindMimeFromData to treat the URL argument as a file name when judging the type.
		/// </summary>
		const int FMFD_URLASFILENAME = 0x00000001;

		/// <summary>
		/// The most bytes read from a file and passed for sniffing.
		/// </summary>
		const int buffLen = 256;

		[DllImport("urlmon.dll", CharSet = CharSet.Auto)]
		static extern int FindMimeFromData(IntPtr pBC,
			[MarshalAs(UnmanagedType.LPWStr)] string pwzUrl,
			[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 3)]
				byte[] pBuffer,
			int cbSize,
			[MarshalAs(UnmanagedType.LPWStr)] string pwzMimeProposed,
			int dwMimeFlags,
			out IntPtr ppwzMimeOut,
			int dwReserved);
		
		/// <summary>
		/// Only the file name part of the path is passed on, for the extension lookup and the
		/// native call. The buffer always stays 256 bytes long, so a shorter file is passed with
		/// zero padding after its content.
		/// </summary>
		public static string FindFileContentType(string filePath) {
			string fileName = Path.GetFileName(filePath);
			byte[] data = new byte[buffLen];
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
				if (fs.Length >= buffLen)
					fs.Read(data, 0, buffLen);
				else
					fs.Read(data, 0, (int)fs.Length);
			}
			return FindDataContentType(fileName, data);
		}

		public static string FindDataContentType(string fileName, byte[] data) {
			string extMimeType = ContentTypeByExtension(fileName);
			try {
				IntPtr mime;
				// Math.Min keeps the stated size within both the buffer and the 256-byte limit. A
				// nonzero HRESULT is turned into an exception so that the catch below handles it.
				int r = FindMimeFromData(IntPtr.Zero, fileName, data, Math.Min(data.Length, buffLen), extMimeType, FMFD_URLASFILENAME, out mime, 0);
				if (r != 0) {
					throw Marshal.GetExceptionForHR(r);
				}
				// The API allocates the result string, so it is copied to a managed string before
				// the memory is freed with FreeCoTaskMem.
				var mimeType = Marshal.PtrToStringUni(mime);
				Marshal.FreeCoTaskMem(mime);
				return mimeType;
			} catch {
				// Any failure, including urlmon.dll not being available, falls back to the
				// extension-based type.
				return extMimeType;
			}
		}

		private static string ContentTypeByExtension(string fileName) {
			
			// ToUpper makes the match ignore case, so report.pdf and REPORT.PDF both give
			// application/pdf. A name with no extension gives an empty string and falls through to
			// the default.
			string ext = Path.GetExtension(fileName).ToUpper();
			switch (ext) {
				case ".DOC":  return "application/msword";
				case ".DOCX": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
				case ".XLS":  return "application/vnd.ms-excel";
				case ".XLSX": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
				case ".PPT":
				case ".PPS":  return "application/vnd.ms-powerpoint";
				case ".PPTX": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
				case ".MSG":  return "application/vnd.ms-outlook";
				case ".MDB":  return "application/x-msaccess";

				case ".TXT":  return "text/plain";
				case ".HTM":
				case ".HTML": return "text/html";
				case ".RTF":  return "application/rtf";
				case ".CSV":  return "text/csv";
				case ".XML":  return "text/xml";

				case ".BMP":  return "image/bmp";
				case ".GIF":  return "image/gif";
				case ".JPG":
				case ".JPEG": return "image/jpeg";
				case ".PNG":  return "image/png";
				case ".TIF":
				case ".TIFF": return "image/tiff";

				case ".PDF":  return "application/pdf";
				case ".WMF":  return "application/x-msmetafile";
				case ".ZIP":  return "application/zip";

				// Audio and video
				case ".WAV":  return "audio/x-wav";
				case ".MP3":  return "audio/mpeg";
				case ".OGG":  return "application/ogg";
				case ".WMA":  return "audio/x-ms-wma";
				case ".WMV":  return "video/x-ms-wmv";
				case ".SWF":  return "application/x-shockwave-flash";

				case ".AVI":  return "video/avi";
				case ".MP4":  return "video/mp4";

				case ".MPG":
				case ".MPEG": return "video/mpeg";
				case ".QT":   return "video/quicktime";

				default:
					return "application/octet-stream";
			}
		}
	}
}
