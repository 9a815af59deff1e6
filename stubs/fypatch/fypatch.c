// Stand-in for the game's native fypatch library (bound by src/FYPatchDLL.cs): unzip through libzip, bsdiff patches through libbz2.
#include <zip.h>
#include <bzlib.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <errno.h>
#include <sys/stat.h>

typedef void (*progress_func)(int total, int single, const char *name);
typedef struct { zip_t *za; char *dest; char *buf; int bufsize, found; zip_int64_t next, count; } fy_unzip;
static char unzip_err[512], patch_err[512];

static void mkdirs(char *path) /* creates every parent folder of path */
{
	for (char *p = strchr(path + 1, '/'); p; p = strchr(p + 1, '/')) {
		*p = 0;
		mkdir(path, 0755);
		*p = '/';
	}
}

void *fy_unzip_init(const char *zipfile, const char *destdir, const char *password, int bufsize)
{
	int err;
	zip_t *za = zip_open(zipfile, ZIP_RDONLY, &err);
	if (!za) {
		zip_error_t ze;
		zip_error_init_with_code(&ze, err);
		snprintf(unzip_err, sizeof unzip_err, "open %s: %s", zipfile, zip_error_strerror(&ze));
		zip_error_fini(&ze);
		return NULL;
	}
	if (password && *password)
		zip_set_default_password(za, password);
	fy_unzip *u = calloc(1, sizeof *u);
	u->za = za;
	u->dest = strdup(destdir);
	u->bufsize = bufsize > 0 ? bufsize : 65536;
	u->buf = malloc(u->bufsize);
	u->count = zip_get_num_entries(za, 0);
	return u;
}

const char *fy_unzip_get_errmsg(void) { return unzip_err; }

/* Extracts the next entry; >0 while entries remain, 0 when done, <0 on error. */
int fy_unzip_next(fy_unzip *u, progress_func cb)
{
	if (u->next >= u->count)
		return 0;
	zip_int64_t i = u->next++;
	zip_stat_t st;
	if (zip_stat_index(u->za, i, 0, &st) != 0) {
		snprintf(unzip_err, sizeof unzip_err, "stat entry %lld: %s", (long long)i, zip_strerror(u->za));
		return -1;
	}
	const char *slash = strrchr(st.name, '/'), *name = u->found && slash ? slash + 1 : st.name; /* a found entry lands under its file name */
	size_t dl = strlen(u->dest), nl = strlen(st.name);
	char *path = malloc(dl + nl + 2);
	sprintf(path, "%s%s%s", u->dest, dl && u->dest[dl - 1] == '/' ? "" : "/", name);
	mkdirs(path);
	int total = (int)(i * 10000 / u->count), ret = u->next < u->count ? 1 : 0;
	if (nl && st.name[nl - 1] == '/') {
		mkdir(path, 0755);
	} else {
		zip_file_t *zf = zip_fopen_index(u->za, i, 0);
		FILE *out = zf ? fopen(path, "wb") : NULL;
		if (!out) {
			snprintf(unzip_err, sizeof unzip_err, "%s: %s", st.name, zf ? strerror(errno) : zip_strerror(u->za));
			ret = -2;
		} else {
			zip_int64_t n, done = 0;
			while ((n = zip_fread(zf, u->buf, u->bufsize)) > 0 && fwrite(u->buf, 1, n, out) == (size_t)n) {
				done += n;
				if (cb)
					cb(total + (int)(done * 10000 / st.size / u->count), (int)(done * 10000 / st.size), st.name);
			}
			if (n < 0 || fclose(out) != 0) {
				snprintf(unzip_err, sizeof unzip_err, "%s: %s", st.name, n < 0 ? zip_file_strerror(zf) : strerror(errno));
				ret = -3;
			}
		}
		if (zf)
			zip_fclose(zf);
	}
	if (ret >= 0 && cb)
		cb((int)(u->next * 10000 / u->count), 10000, st.name);
	free(path);
	return ret;
}

/* Makes the next call to fy_unzip_next extract only the named entry, into destDir under its file name; 0 if found. */
int fy_unzip_find(fy_unzip *u, const char *name, int casesensitive)
{
	zip_int64_t i = zip_name_locate(u->za, name, casesensitive ? 0 : ZIP_FL_NOCASE);
	if (i < 0) {
		snprintf(unzip_err, sizeof unzip_err, "%s not found in zip", name);
		return -1;
	}
	u->next = i;
	u->count = i + 1;
	u->found = 1;
	return 0;
}

void fy_unzip_cleanup(fy_unzip *u)
{
	zip_discard(u->za);
	free(u->dest);
	free(u->buf);
	free(u);
}

const char *geterror_msg(void) { return patch_err; }

static long long offtin(const unsigned char *b) /* bsdiff's sign-magnitude little-endian 64-bit */
{
	long long y = b[7] & 0x7f;
	for (int i = 6; i >= 0; i--)
		y = y * 256 + b[i];
	return b[7] & 0x80 ? -y : y;
}

static int bzread(bz_stream *s, void *out, long long len)
{
	s->next_out = out;
	s->avail_out = (unsigned)len;
	while (s->avail_out) {
		unsigned left = s->avail_out;
		int r = BZ2_bzDecompress(s);
		if ((r != BZ_OK && r != BZ_STREAM_END) || (s->avail_out && (r == BZ_STREAM_END || s->avail_out == left)))
			return -1;
	}
	return 0;
}

static unsigned char *readall(const char *path, long long *len)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	*len = ftell(f);
	rewind(f);
	unsigned char *b = malloc(*len + 1);
	if (fread(b, 1, *len, f) != (size_t)*len) {
		free(b);
		b = NULL;
	}
	fclose(f);
	return b;
}

/* Applies a patch made by bsdiff (BSDIFF40); newfile may be oldfile. 0 on success. */
int applypatch(const char *oldfile, const char *newfile, const char *patchfile)
{
	long long oldsize, patchsize, ctrl[3];
	unsigned char *old = NULL, *new = NULL, *p = readall(patchfile, &patchsize), b[8];
	bz_stream s[3];
	int ret = -1, inited = 0;
	if (!p || patchsize < 32 || memcmp(p, "BSDIFF40", 8)) {
		snprintf(patch_err, sizeof patch_err, "%s: not a BSDIFF40 patch", patchfile);
		goto done;
	}
	long long clen = offtin(p + 8), dlen = offtin(p + 16), newsize = offtin(p + 24);
	if (clen < 0 || dlen < 0 || newsize < 0 || 32 + clen + dlen > patchsize) {
		snprintf(patch_err, sizeof patch_err, "%s: corrupt header", patchfile);
		goto done;
	}
	if (!(old = readall(oldfile, &oldsize))) {
		snprintf(patch_err, sizeof patch_err, "%s: %s", oldfile, strerror(errno));
		goto done;
	}
	long long off[3] = { 32, 32 + clen, 32 + clen + dlen }, end[3] = { 32 + clen, 32 + clen + dlen, patchsize };
	for (; inited < 3; inited++) {
		memset(&s[inited], 0, sizeof s[inited]);
		BZ2_bzDecompressInit(&s[inited], 0, 0);
		s[inited].next_in = (char *)p + off[inited];
		s[inited].avail_in = (unsigned)(end[inited] - off[inited]);
	}
	new = malloc(newsize + 1);
	for (long long newpos = 0, oldpos = 0; newpos < newsize;) {
		for (int i = 0; i < 3; i++) {
			if (bzread(&s[0], b, 8))
				goto corrupt;
			ctrl[i] = offtin(b);
		}
		if (ctrl[0] < 0 || ctrl[1] < 0 || newpos + ctrl[0] + ctrl[1] > newsize || bzread(&s[1], new + newpos, ctrl[0]))
			goto corrupt;
		for (long long i = 0; i < ctrl[0]; i++)
			if (oldpos + i >= 0 && oldpos + i < oldsize)
				new[newpos + i] += old[oldpos + i];
		newpos += ctrl[0];
		oldpos += ctrl[0];
		if (bzread(&s[2], new + newpos, ctrl[1]))
			goto corrupt;
		newpos += ctrl[1];
		oldpos += ctrl[2];
	}
	FILE *f = fopen(newfile, "wb");
	if (!f || (fwrite(new, 1, newsize, f) != (size_t)newsize) + fclose(f)) {
		snprintf(patch_err, sizeof patch_err, "%s: %s", newfile, strerror(errno));
		goto done;
	}
	ret = 0;
	goto done;
corrupt:
	snprintf(patch_err, sizeof patch_err, "%s: corrupt patch", patchfile);
done:
	while (inited > 0)
		BZ2_bzDecompressEnd(&s[--inited]);
	free(p);
	free(old);
	free(new);
	return ret;
}

/* No caller in src; the game's cipher is not known here, so this reports failure instead of guessing. */
int fy_decrypt(const char *key, const unsigned char *in, int inlen, unsigned char *out, int *outlen)
{
	*outlen = 0;
	return -1;
}
