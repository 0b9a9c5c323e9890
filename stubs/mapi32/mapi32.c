/*
 * Stand-in for mapi32, the mail client that Windows' Simple MAPI hands messages to.
 * It is not a mail client: MAPISendMail writes each message (recipients, subject, body and the
 * attached files) as a text file into an outbox folder, named by the environment variable
 * MAPI_OUTBOX (default /tmp/mapi-outbox). MAPILogon and MAPILogoff keep the session handles.
 * Built with gcc into libmapi32.so, which Mono loads for [DllImport("mapi32.dll")].
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/stat.h>

typedef uint32_t ULONG;

typedef struct {
	ULONG ulReserved;
	ULONG ulRecipClass;
	char *lpszName;
	char *lpszAddress;
	ULONG ulEIDSize;
	void *lpEntryID;
} MapiRecipDesc;

typedef struct {
	ULONG ulReserved;
	ULONG flFlags;
	ULONG nPosition;
	char *lpszPathName;
	char *lpszFileName;
	void *lpFileType;
} MapiFileDesc;

typedef struct {
	ULONG ulReserved;
	char *lpszSubject;
	char *lpszNoteText;
	char *lpszMessageType;
	char *lpszDateReceived;
	char *lpszConversationID;
	ULONG flFlags;
	MapiRecipDesc *lpOriginator;
	ULONG nRecipCount;
	MapiRecipDesc *lpRecips;
	ULONG nFileCount;
	MapiFileDesc *lpFiles;
} MapiMessage;

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11
#define MAPI_E_INVALID_SESSION 19
#define MAX_SESSIONS 64

static uintptr_t sessions[MAX_SESSIONS];
static uintptr_t next_session = 1;
static unsigned message_count = 0;

static int find_session(uintptr_t h)
{
	for (int i = 0; i < MAX_SESSIONS; i++)
		if (h != 0 && sessions[i] == h)
			return i;
	return -1;
}

ULONG MAPILogon(uintptr_t ulUIParam, char *lpszProfileName, char *lpszPassword, ULONG flFlags,
	ULONG ulReserved, uintptr_t *lplhSession)
{
	for (int i = 0; i < MAX_SESSIONS; i++) {
		if (sessions[i] == 0) {
			sessions[i] = next_session++;
			*lplhSession = sessions[i];
			return SUCCESS_SUCCESS;
		}
	}
	return MAPI_E_FAILURE;
}

ULONG MAPILogoff(uintptr_t lhSession, uintptr_t ulUIParam, ULONG flFlags, ULONG ulReserved)
{
	int i = find_session(lhSession);
	if (i < 0)
		return MAPI_E_INVALID_SESSION;
	sessions[i] = 0;
	return SUCCESS_SUCCESS;
}

static const char *str(const char *s)
{
	return s ? s : "";
}

/* A session of 0 asks for a session of its own for this one message. */
ULONG MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *msg, ULONG flFlags, ULONG ulReserved)
{
	if (lhSession != 0 && find_session(lhSession) < 0)
		return MAPI_E_INVALID_SESSION;
	if (msg == NULL)
		return MAPI_E_FAILURE;

	for (ULONG i = 0; i < msg->nFileCount; i++)
		if (msg->lpFiles[i].lpszPathName == NULL || access(msg->lpFiles[i].lpszPathName, R_OK) != 0)
			return MAPI_E_ATTACHMENT_NOT_FOUND;

	const char *outbox = getenv("MAPI_OUTBOX");
	if (outbox == NULL || *outbox == '\0')
		outbox = "/tmp/mapi-outbox";
	mkdir(outbox, 0777);

	char path[4096];
	snprintf(path, sizeof(path), "%s/msg-%ld-%d-%u.txt", outbox, (long)time(NULL), (int)getpid(), ++message_count);
	FILE *f = fopen(path, "w");
	if (f == NULL)
		return MAPI_E_FAILURE;

	for (ULONG i = 0; i < msg->nRecipCount; i++) {
		MapiRecipDesc *r = &msg->lpRecips[i];
		fprintf(f, "%s: %s <%s>\n", r->ulRecipClass == 2 ? "Cc" : (r->ulRecipClass == 3 ? "Bcc" : "To"),
			str(r->lpszName), str(r->lpszAddress));
	}
	fprintf(f, "Subject: %s\n", str(msg->lpszSubject));
	for (ULONG i = 0; i < msg->nFileCount; i++) {
		MapiFileDesc *fd = &msg->lpFiles[i];
		fprintf(f, "Attachment: %s (%s)\n", fd->lpszPathName, str(fd->lpszFileName));
	}
	fprintf(f, "\n%s\n", str(msg->lpszNoteText));
	fclose(f);
	return SUCCESS_SUCCESS;
}
