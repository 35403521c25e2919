/*
 * Part of the stand-ins in stubs/ for Windows's DLLs (see README): the UTF-16 strings that the
 * Windows calls take and give, made from the UTF-8 (or Latin-1) text of Linux.
 */
typedef unsigned short WCHAR;

/* Decodes UTF-8 (or Latin-1) text into UTF-16: writes at most max units to out, returns how many it takes. */
static int to_utf16(const unsigned char *s, int utf8, WCHAR *out, int max)
{
	int n = 0;
	while (*s) {
		unsigned int c = *s++;
		int more = 0;
		if (utf8 && c >= 0xF0) { c &= 0x07; more = 3; }
		else if (utf8 && c >= 0xE0) { c &= 0x0F; more = 2; }
		else if (utf8 && c >= 0xC0) { c &= 0x1F; more = 1; }
		for (; more && (*s & 0xC0) == 0x80; more--)
			c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000) {
			/* A pair that the buffer cuts keeps its first half, as on Windows. */
			if (n < max) out[n] = 0xD800 | ((c - 0x10000) >> 10);
			if (n + 1 < max) out[n + 1] = 0xDC00 | (c & 0x3FF);
			n += 2;
		} else {
			if (n < max) out[n] = c;
			n++;
		}
	}
	return n;
}
