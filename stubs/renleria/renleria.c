/*
 * Stand-in for the maker's native library "renleria" (librenleria), which the plug-in layer reaches through
 * DllImport("renleria") in RenleRia/Crypto.cs, RenleRia/Net/GCHttpCall.cs and RenleRia/Utility/GCLogging.cs.
 * The real library is outside code that is not here; this file gives the same entry points with the behaviour
 * that their C# callers expect:
 *   - _renleria_md5_string: real MD5 (RFC 1321), returned as 32 lowercase hex digits.
 *   - _renleria_arc4_encrypt/_decrypt: real ARC4 (RC4) of the UTF-8 text with the key; the cipher text travels as
 *     uppercase hex digits, two per byte (Crypto.hexify_bytes/dehexify_string and ARC4_STR_LENGTH_DECODED_DIV use
 *     that form). Decrypt accepts either case and returns NULL for hex that is odd in length or not hex.
 *   - _renleria_arc4_byte_encrypt/_decrypt: ARC4 in place on the buffer that *data points to; returns the number of
 *     bytes done, 0 on bad arguments (the C# treats 0 as failure).
 *   - _renleria_crypt: a keyed hash of the items in crypt(3) form, 13 characters: the salt is the first two
 *     characters of the key and the result is that salt followed by the first 11 lowercase hex digits of the MD5 of
 *     the salt and the items, sorted bytewise and joined with nothing between them. The items are sorted because the
 *     callers collect them from a Hashtable, whose order is not fixed. Passing an earlier result as the key gives the
 *     same salt back, so the reply check in GCBaseApiRequestAction (computed == received) holds exactly when the
 *     items match; its extract_key cuts a 13-character key out of the reply text. NULL if the key has fewer than two
 *     characters.
 *   - HTTP calls: the requests themselves are made by the Android plug-in (its stand-in is stubs/renleria/
 *     RenleRiaAndroidPlugin.cs), which hands each answer to this library with _renleria_set_http_call_result (a
 *     stand-in extra, the plug-in's side of the library) before it tells the game; the game reads it back with
 *     _renleria_get_http_call_data/status/headers/error and frees it with _renleria_remove_http_call. A call id the
 *     library does not hold gives no data, no headers, status -1 and an error JSON with the C# unknown-server-error
 *     code. Nothing here opens a socket.
 *   - Logging: keeps the level (GCLogging.Levels: 0 off, 1 general/critical, 2 error/warning, 3 debug, 4 trace)
 *     and writes each message whose level is at or below it (higher levels are more verbose) to stderr with a tag.
 * Every returned string is allocated with malloc, as .NET frees a returned string with free().
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

/* ---------------------------------------------------------------- helpers */

static char *dup_string(const char *src)
{
	size_t len = strlen(src);
	char *out = (char *)malloc(len + 1);
	if (out != NULL) {
		memcpy(out, src, len + 1);
	}
	return out;
}

static void to_hex(const unsigned char *bytes, size_t len, char *out, const char *digits)
{
	for (size_t i = 0; i < len; ++i) {
		out[2 * i] = digits[bytes[i] >> 4];
		out[2 * i + 1] = digits[bytes[i] & 0x0F];
	}
	out[2 * len] = '\0';
}

static int hex_value(char c)
{
	if (c >= '0' && c <= '9') return c - '0';
	if (c >= 'A' && c <= 'F') return c - 'A' + 10;
	if (c >= 'a' && c <= 'f') return c - 'a' + 10;
	return -1;
}

/* ---------------------------------------------------------------- MD5 (RFC 1321) */

typedef struct {
	uint32_t state[4];
	uint64_t length;
	unsigned char buffer[64];
	size_t used;
} md5_ctx;

static const uint32_t MD5_K[64] = {
	0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
	0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
	0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
	0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
	0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
	0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
	0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
	0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391
};

static const unsigned char MD5_S[64] = {
	7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
	5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
	4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
	6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
};

static void md5_block(md5_ctx *ctx, const unsigned char *block)
{
	uint32_t m[16];
	for (int i = 0; i < 16; ++i) {
		m[i] = (uint32_t)block[4 * i] | ((uint32_t)block[4 * i + 1] << 8) |
		       ((uint32_t)block[4 * i + 2] << 16) | ((uint32_t)block[4 * i + 3] << 24);
	}
	uint32_t a = ctx->state[0], b = ctx->state[1], c = ctx->state[2], d = ctx->state[3];
	for (int i = 0; i < 64; ++i) {
		uint32_t f;
		int g;
		if (i < 16) {
			f = (b & c) | (~b & d);
			g = i;
		} else if (i < 32) {
			f = (d & b) | (~d & c);
			g = (5 * i + 1) & 15;
		} else if (i < 48) {
			f = b ^ c ^ d;
			g = (3 * i + 5) & 15;
		} else {
			f = c ^ (b | ~d);
			g = (7 * i) & 15;
		}
		uint32_t t = a + f + MD5_K[i] + m[g];
		a = d;
		d = c;
		c = b;
		b = b + ((t << MD5_S[i]) | (t >> (32 - MD5_S[i])));
	}
	ctx->state[0] += a;
	ctx->state[1] += b;
	ctx->state[2] += c;
	ctx->state[3] += d;
}

static void md5_init(md5_ctx *ctx)
{
	ctx->state[0] = 0x67452301;
	ctx->state[1] = 0xefcdab89;
	ctx->state[2] = 0x98badcfe;
	ctx->state[3] = 0x10325476;
	ctx->length = 0;
	ctx->used = 0;
}

static void md5_update(md5_ctx *ctx, const unsigned char *data, size_t len)
{
	ctx->length += len;
	while (len > 0) {
		size_t take = 64 - ctx->used;
		if (take > len) take = len;
		memcpy(ctx->buffer + ctx->used, data, take);
		ctx->used += take;
		data += take;
		len -= take;
		if (ctx->used == 64) {
			md5_block(ctx, ctx->buffer);
			ctx->used = 0;
		}
	}
}

/* Writes the digest as 32 lowercase hex digits and a terminating NUL into out (33 bytes). */
static void md5_final_hex(md5_ctx *ctx, char *out)
{
	uint64_t bits = ctx->length * 8;
	unsigned char pad = 0x80, zero = 0, len_bytes[8], digest[16];
	md5_update(ctx, &pad, 1);
	while (ctx->used != 56) {
		md5_update(ctx, &zero, 1);
	}
	for (int i = 0; i < 8; ++i) {
		len_bytes[i] = (unsigned char)(bits >> (8 * i));
	}
	md5_update(ctx, len_bytes, 8);
	for (int i = 0; i < 4; ++i) {
		for (int j = 0; j < 4; ++j) {
			digest[4 * i + j] = (unsigned char)(ctx->state[i] >> (8 * j));
		}
	}
	to_hex(digest, 16, out, "0123456789abcdef");
}

/* ---------------------------------------------------------------- ARC4 */

/* Runs ARC4 with the key over data in place (encrypting and decrypting are the same). */
static void arc4_apply(const char *key, unsigned char *data, size_t len)
{
	unsigned char s[256];
	size_t key_len = strlen(key);
	for (int i = 0; i < 256; ++i) {
		s[i] = (unsigned char)i;
	}
	for (int i = 0, j = 0; i < 256; ++i) {
		j = (j + s[i] + (unsigned char)key[i % key_len]) & 0xFF;
		unsigned char t = s[i];
		s[i] = s[j];
		s[j] = t;
	}
	for (size_t n = 0, i = 0, j = 0; n < len; ++n) {
		i = (i + 1) & 0xFF;
		j = (j + s[i]) & 0xFF;
		unsigned char t = s[i];
		s[i] = s[j];
		s[j] = t;
		data[n] ^= s[(s[i] + s[j]) & 0xFF];
	}
}

EXPORT char *_renleria_arc4_encrypt(const char *key, const char *data)
{
	if (key == NULL || key[0] == '\0' || data == NULL) {
		return NULL;
	}
	size_t len = strlen(data);
	unsigned char *bytes = (unsigned char *)malloc(len + 1);
	char *out = (char *)malloc(2 * len + 1);
	if (bytes == NULL || out == NULL) {
		free(bytes);
		free(out);
		return NULL;
	}
	memcpy(bytes, data, len);
	arc4_apply(key, bytes, len);
	to_hex(bytes, len, out, "0123456789ABCDEF");
	free(bytes);
	return out;
}

EXPORT char *_renleria_arc4_decrypt(const char *key, const char *data)
{
	if (key == NULL || key[0] == '\0' || data == NULL) {
		return NULL;
	}
	size_t hex_len = strlen(data);
	if ((hex_len & 1) != 0) {
		return NULL;
	}
	size_t len = hex_len / 2;
	char *out = (char *)malloc(len + 1);
	if (out == NULL) {
		return NULL;
	}
	for (size_t i = 0; i < len; ++i) {
		int hi = hex_value(data[2 * i]), lo = hex_value(data[2 * i + 1]);
		if (hi < 0 || lo < 0) {
			free(out);
			return NULL;
		}
		out[i] = (char)((hi << 4) | lo);
	}
	arc4_apply(key, (unsigned char *)out, len);
	out[len] = '\0';
	return out;
}

EXPORT int _renleria_arc4_byte_encrypt(const char *key, unsigned char **data, int data_len)
{
	if (key == NULL || key[0] == '\0' || data == NULL || *data == NULL || data_len <= 0) {
		return 0;
	}
	arc4_apply(key, *data, (size_t)data_len);
	return data_len;
}

EXPORT int _renleria_arc4_byte_decrypt(const char *key, unsigned char **data, int data_len)
{
	return _renleria_arc4_byte_encrypt(key, data, data_len);
}

/* ---------------------------------------------------------------- hashes */

EXPORT char *_renleria_md5_string(const char *str_to_hash)
{
	if (str_to_hash == NULL) {
		return NULL;
	}
	char hex[33];
	md5_ctx ctx;
	md5_init(&ctx);
	md5_update(&ctx, (const unsigned char *)str_to_hash, strlen(str_to_hash));
	md5_final_hex(&ctx, hex);
	return dup_string(hex);
}

/* The digits of the hash after the two salt characters: crypt(3) gives 13 characters in all. */
#define CRYPT_HASH_DIGITS 11

static int compare_items(const void *a, const void *b)
{
	return strcmp(*(const char *const *)a, *(const char *const *)b);
}

EXPORT char *_renleria_crypt(const char *key, const char **data, int num_items)
{
	if (key == NULL || strlen(key) < 2 || num_items < 0 || (data == NULL && num_items > 0)) {
		return NULL;
	}
	const char **items = (const char **)malloc(sizeof(char *) * (size_t)(num_items + 1));
	if (items == NULL) {
		return NULL;
	}
	int count = 0;
	for (int i = 0; i < num_items; ++i) {
		if (data[i] != NULL) {
			items[count++] = data[i];
		}
	}
	qsort(items, (size_t)count, sizeof(char *), compare_items);

	md5_ctx ctx;
	md5_init(&ctx);
	md5_update(&ctx, (const unsigned char *)key, 2);
	for (int i = 0; i < count; ++i) {
		md5_update(&ctx, (const unsigned char *)items[i], strlen(items[i]));
	}
	free(items);

	char hex[33];
	md5_final_hex(&ctx, hex);
	char out[2 + CRYPT_HASH_DIGITS + 1];
	out[0] = key[0];
	out[1] = key[1];
	memcpy(out + 2, hex, CRYPT_HASH_DIGITS);
	out[2 + CRYPT_HASH_DIGITS] = '\0';
	return dup_string(out);
}

/* ---------------------------------------------------------------- HTTP calls */

/* The error a call id that the library does not hold gives: code as a string, as GCHttpCall reads it. */
static const char *UNKNOWN_CALL_ERROR = "{\"code\":\"300\",\"domain\":\"renleria native: no such http call\"}";

/* One answered call, kept until the game removes it. */
typedef struct http_call {
	int call_id;
	int status;
	char *data;
	char *headers;
	char *error;
	struct http_call *next;
} http_call;

static http_call *s_calls = NULL;
static pthread_mutex_t s_calls_lock = PTHREAD_MUTEX_INITIALIZER;

static char *dup_or_null(const char *src)
{
	return src == NULL ? NULL : dup_string(src);
}

static void free_call(http_call *call)
{
	free(call->data);
	free(call->headers);
	free(call->error);
	free(call);
}

/* Unlinks the call of that id; the caller frees it. Holds the lock. */
static http_call *unlink_call(int call_id)
{
	for (http_call **link = &s_calls; *link != NULL; link = &(*link)->next) {
		if ((*link)->call_id == call_id) {
			http_call *found = *link;
			*link = found->next;
			return found;
		}
	}
	return NULL;
}

/* The plug-in's side: keeps the answer of a call (a later answer of the same id replaces it). Any string may be NULL. */
EXPORT void _renleria_set_http_call_result(int call_id, int status, const char *data, const char *headers, const char *error)
{
	http_call *call = (http_call *)calloc(1, sizeof(http_call));
	if (call == NULL) {
		return;
	}
	call->call_id = call_id;
	call->status = status;
	call->data = dup_or_null(data);
	call->headers = dup_or_null(headers);
	call->error = dup_or_null(error);
	pthread_mutex_lock(&s_calls_lock);
	http_call *old = unlink_call(call_id);
	call->next = s_calls;
	s_calls = call;
	pthread_mutex_unlock(&s_calls_lock);
	if (old != NULL) {
		free_call(old);
	}
}

/* A copy of one field of the call (which: 0 data, 1 headers, 2 error); the unknown-call values when it is not held. */
static char *get_field(int call_id, int which)
{
	char *out = NULL;
	int found = 0;
	pthread_mutex_lock(&s_calls_lock);
	for (http_call *call = s_calls; call != NULL; call = call->next) {
		if (call->call_id == call_id) {
			const char *field = which == 0 ? call->data : which == 1 ? call->headers : call->error;
			out = dup_or_null(field);
			found = 1;
			break;
		}
	}
	pthread_mutex_unlock(&s_calls_lock);
	if (!found && which == 2) {
		out = dup_string(UNKNOWN_CALL_ERROR);
	}
	return out;
}

EXPORT char *_renleria_get_http_call_data(int call_id)
{
	return get_field(call_id, 0);
}

EXPORT void _renleria_remove_http_call(int call_id)
{
	pthread_mutex_lock(&s_calls_lock);
	http_call *call = unlink_call(call_id);
	pthread_mutex_unlock(&s_calls_lock);
	if (call != NULL) {
		free_call(call);
	}
}

EXPORT char *_renleria_get_http_call_error(int call_id)
{
	return get_field(call_id, 2);
}

EXPORT char *_renleria_get_http_call_headers(int call_id)
{
	return get_field(call_id, 1);
}

EXPORT int _renleria_get_http_call_status(int call_id)
{
	int status = -1;
	pthread_mutex_lock(&s_calls_lock);
	for (http_call *call = s_calls; call != NULL; call = call->next) {
		if (call->call_id == call_id) {
			status = call->status;
			break;
		}
	}
	pthread_mutex_unlock(&s_calls_lock);
	return status;
}

/* ---------------------------------------------------------------- logging */

enum { LEVEL_OFF = 0, LEVEL_GENERAL_CRITICAL = 1, LEVEL_ERROR_WARNING = 2, LEVEL_DEBUG = 3, LEVEL_TRACE = 4 };

/* Starts where GCLogging's managed copy starts. */
static volatile short s_log_level = LEVEL_GENERAL_CRITICAL;

EXPORT void _renleria_set_log_level(short level)
{
	s_log_level = level;
}

EXPORT short _renleria_get_log_level(void)
{
	return s_log_level;
}

static void write_log(short level, const char *tag, const char *message)
{
	if (level > s_log_level) {
		return;
	}
	fprintf(stderr, "[renleria][%s] %s\n", tag, message != NULL ? message : "");
	fflush(stderr);
}

EXPORT void _renleria_log_general(const char *message) { write_log(LEVEL_GENERAL_CRITICAL, "GENERAL", message); }
EXPORT void _renleria_log_critical(const char *message) { write_log(LEVEL_GENERAL_CRITICAL, "CRITICAL", message); }
EXPORT void _renleria_log_error(const char *message) { write_log(LEVEL_ERROR_WARNING, "ERROR", message); }
EXPORT void _renleria_log_warning(const char *message) { write_log(LEVEL_ERROR_WARNING, "WARNING", message); }
EXPORT void _renleria_log_debug(const char *message) { write_log(LEVEL_DEBUG, "DEBUG", message); }
EXPORT void _renleria_log_trace(const char *message) { write_log(LEVEL_TRACE, "TRACE", message); }
