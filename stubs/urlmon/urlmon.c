/*
 * Stand-in for Windows' urlmon, of which MimeSolver calls FindMimeFromData only.
 * It gives the content type that the data's first bytes show for common formats (PNG, GIF,
 * JPEG, BMP, PDF, ZIP, HTML), else the proposed type, else application/octet-stream. The result
 * is a UTF-16 string allocated with malloc, which Mono's Marshal.FreeCoTaskMem frees.
 * Built with gcc into liburlmon.so, which Mono loads for [DllImport("urlmon.dll")].
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)

static int starts(const unsigned char *buf, uint32_t len, const char *magic, uint32_t mlen)
{
	return len >= mlen && memcmp(buf, magic, mlen) == 0;
}

static const char *sniff(const unsigned char *buf, uint32_t len)
{
	if (buf == NULL)
		return NULL;
	if (starts(buf, len, "\x89PNG\r\n\x1a\n", 8)) return "image/png";
	if (starts(buf, len, "GIF87a", 6) || starts(buf, len, "GIF89a", 6)) return "image/gif";
	if (starts(buf, len, "\xff\xd8\xff", 3)) return "image/jpeg";
	if (starts(buf, len, "BM", 2)) return "image/bmp";
	if (starts(buf, len, "%PDF-", 5)) return "application/pdf";
	if (starts(buf, len, "PK\x03\x04", 4)) return "application/zip";

	uint32_t i = 0;
	while (i < len && (buf[i] == ' ' || buf[i] == '\t' || buf[i] == '\r' || buf[i] == '\n'))
		i++;
	if ((len - i >= 5 && strncasecmp((const char *)buf + i, "<html", 5) == 0) ||
		(len - i >= 14 && strncasecmp((const char *)buf + i, "<!doctype html", 14) == 0))
		return "text/html";
	return NULL;
}

int32_t FindMimeFromData(void *pBC, const uint16_t *pwzUrl, const unsigned char *pBuffer, uint32_t cbSize,
	const uint16_t *pwzMimeProposed, uint32_t dwMimeFlags, uint16_t **ppwzMimeOut, uint32_t dwReserved)
{
	if (ppwzMimeOut == NULL)
		return E_INVALIDARG;

	const char *found = sniff(pBuffer, cbSize);
	size_t n = 0;
	if (found != NULL)
		n = strlen(found);
	else if (pwzMimeProposed != NULL && pwzMimeProposed[0] != 0)
		while (pwzMimeProposed[n] != 0)
			n++;
	else
		found = "application/octet-stream", n = strlen(found);

	uint16_t *out = malloc((n + 1) * sizeof(uint16_t));
	if (out == NULL)
		return E_OUTOFMEMORY;
	for (size_t i = 0; i < n; i++)
		out[i] = found != NULL ? (uint16_t)(unsigned char)found[i] : pwzMimeProposed[i];
	out[n] = 0;
	*ppwzMimeOut = out;
	return S_OK;
}
