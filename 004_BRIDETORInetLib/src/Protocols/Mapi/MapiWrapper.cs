/*
 * Sends one message through the Simple MAPI functions of mapi32.dll, with the mail client's
 * compose dialog shown. A caller logs on with Logon, collects recipients with AddRecip and files
 * with Attach, then calls Send, which copies both lists into unmanaged arrays for the one call and
 * empties them afterwards; Logoff ends the session. The session handle and owner window are kept
 * between calls. Every MAPI return code goes through CheckResult, so a failure surfaces as an
 * ApplicationException naming the function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace BRIDETOR.InetLib.Protocols.Mapi
{
    /// <summary>
    /// Hands a message to the mail client through Simple MAPI (mapi32). Any MAPI result other than
    /// SUCCESS_SUCCESS is thrown as an ApplicationException.
    /// </summary>
    public class MapiWrapper
    {
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// The field order and types follow the native Simple MAPI message structure, so reordering
        /// them breaks the layout; being a class, it is passed to MAPISendMail by reference, and
        /// its strings are marshalled as ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            public IntPtr lpOriginator;
            public int nRecipCount;
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        /// <summary>
        /// Laid out like the native recipient descriptor; AllocArray copies these into one
        /// contiguous unmanaged block that lpRecips points at.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            public int nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPILogon(IntPtr ulUIParam, string lpszProfileName, string lpszPassword,
            int flFlags, int ulReserved, out IntPtr lplhSession);

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage,
            int flFlags, int ulReserved);

        [DllImport("mapi32.dll")]
        private static extern int MAPILogoff(IntPtr lhSession, IntPtr ulUIParam, int flFlags, int ulReserved);

        private IntPtr session;
        private IntPtr hWndOwner;
        private List<MapiRecipDesc> recipients;
        private List<MapiFileDesc> files;

        public MapiWrapper()
        {
            session = IntPtr.Zero;
            hWndOwner = IntPtr.Zero;
            recipients = new List<MapiRecipDesc>();
            files = new List<MapiFileDesc>();
        }

        //-------------
        public void Logon(IntPtr hWnd)
        {
            hWndOwner = hWnd;
            // MAPI_LOGON_UI lets the client ask for a profile when one is needed; the returned
            // handle is kept in session for Send and Logoff.
            CheckResult("MAPILogon", MAPILogon(hWnd, null, null, MAPI_LOGON_UI, 0, out session));
        }

        public void AddRecip(string name, string address, bool cc)
        {
            MapiRecipDesc recip = new MapiRecipDesc();
            recip.ulRecipClass = cc ? MAPI_CC : MAPI_TO;
            recip.lpszName = name;
            recip.lpszAddress = address;
            recipients.Add(recip);
        }

        public void Attach(string path)
        {
            MapiFileDesc file = new MapiFileDesc();
            // -1: the attachment is not placed inside the message text.
            file.nPosition = -1;
            file.lpszPathName = path;
            // The shown attachment name is the last path part, so C:\out\report.pdf appears as
            // report.pdf while the whole path is what gets read.
            file.lpszFileName = Path.GetFileName(path);
            files.Add(file);
        }

        /// <summary>
        /// Sends the message to the recipients and with the attachments added so far; both lists
        /// are emptied afterwards.
        /// </summary>
        public void Send(string subject, string body)
        {
            MapiMessage msg = new MapiMessage();
            msg.lpszSubject = subject;
            msg.lpszNoteText = body;
            msg.nRecipCount = recipients.Count;
            // An empty list yields IntPtr.Zero together with a count of 0.
            msg.lpRecips = AllocArray(recipients);
            msg.nFileCount = files.Count;
            msg.lpFiles = AllocArray(files);

            try
            {
                // MAPI_DIALOG shows the compose window so the user can still edit the message; a
                // non-zero result throws, but the finally block frees the arrays first.
                CheckResult("MAPISendMail", MAPISendMail(session, hWndOwner, msg, MAPI_LOGON_UI | MAPI_DIALOG, 0));
            }
            finally
            {
                // Freeing has to come before Clear because FreeArray walks as many elements as the
                // lists still count; clearing inside finally also drops recipients and files after
                // a failed send.
                FreeArray<MapiRecipDesc>(msg.lpRecips, recipients.Count);
                FreeArray<MapiFileDesc>(msg.lpFiles, files.Count);
                recipients.Clear();
                files.Clear();
            }
        }

        public void Logoff()
        {
            if (session == IntPtr.Zero)
            {
                return;
            }

            int res = MAPILogoff(session, hWndOwner, 0, 0);
            // The handle is cleared before the result is checked, so a failed logoff still leaves
            // the object logged off, and a second Logoff returns at once.
            session = IntPtr.Zero;
            CheckResult("MAPILogoff", res);
        }

        //-------------
        private static void CheckResult(string function, int res)
        {
            if (res != SUCCESS_SUCCESS)
            {
                throw new ApplicationException(string.Format("{0} failed with MAPI error [{1}].", function, res));
            }
        }

        private static IntPtr AllocArray<T>(List<T> items)
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }

            int size = Marshal.SizeOf(typeof(T));
            // All elements sit back to back in one block: with three items of size s, item 2
            // starts at ptr + 2s.
            IntPtr ptr = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                // fDeleteOld is false because the fresh block holds no earlier strings to free;
                // StructureToPtr allocates unmanaged copies of the string fields, which FreeArray
                // has to release.
                Marshal.StructureToPtr(items[i], new IntPtr(ptr.ToInt64() + i * size), false);
            }
            return ptr;
        }

        private static void FreeArray<T>(IntPtr ptr, int count)
        {
            if (ptr == IntPtr.Zero)
            {
                return;
            }

            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                // DestroyStructure releases the string copies made by StructureToPtr before the
                // block itself is freed, so count must equal the count used in AllocArray.
                Marshal.DestroyStructure(new IntPtr(ptr.ToInt64() + i * size), typeof(T));
            }
            Marshal.FreeHGlobal(ptr);
        }
    }
}
