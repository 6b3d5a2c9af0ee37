/*
 * Stand-in for ldr.dll, the native cipher library of the case format, which can't be had.
 * It exports the six entry points that Disk/Cryptor.cs declares, with the same arguments, and
 * really encrypts and decrypts: AES-128 (written here, FIPS-197) in CBC mode over 16-byte blocks.
 * A last block shorter than 16 bytes is XORed with the encryption of the chaining vector, so the
 * ciphertext is as long as the plaintext, as the block/final-block transforms of Disk expect.
 * The key is this library's own: files written with the original library don't open with it.
 *
 * EncryptBlock/DecryptBlock/...FinalBlock: the stream cipher of the case files, one fixed key.
 * Crypt: whole buffers (old files), keyed by the service chosen with SetService.
 * Built by the GALRALIX.DatabaseModel project (gcc -shared) into libldr.so, which Mono loads for "ldr.dll".
 */
#include <stdlib.h>
#include <string.h>

typedef unsigned char u8;

enum { BLOCK = 16, ROUNDS = 10 };

static u8 sbox[256];
static u8 inv_sbox[256];
static int tables_ready = 0;

/* The key of the block functions, and the base of the per-service keys of Crypt. */
static const u8 base_key[BLOCK] = {
	0x47, 0x41, 0x4c, 0x52, 0x41, 0x4c, 0x49, 0x58,
	0x2d, 0x6c, 0x64, 0x72, 0x2d, 0x6b, 0x65, 0x79
};
static int current_service = 0;

static u8 xtime(u8 x)
{
	return (u8)((x << 1) ^ ((x & 0x80) ? 0x1b : 0x00));
}

static u8 gmul(u8 a, u8 b)
{
	u8 p = 0;
	while (b)
	{
		if (b & 1)
			p ^= a;
		a = xtime(a);
		b >>= 1;
	}
	return p;
}

/* The S-box is worked out (inverse in GF(2^8), then the affine map) instead of typed in. */
static void init_tables(void)
{
	int i;
	if (tables_ready)
		return;
	for (i = 0; i < 256; i++)
	{
		u8 inv = 0, s;
		int j;
		if (i != 0)
			for (j = 1; j < 256; j++)
				if (gmul((u8)i, (u8)j) == 1)
				{
					inv = (u8)j;
					break;
				}
		s = inv;
		s = (u8)(s ^ ((inv << 1) | (inv >> 7)) ^ ((inv << 2) | (inv >> 6))
			^ ((inv << 3) | (inv >> 5)) ^ ((inv << 4) | (inv >> 4)) ^ 0x63);
		sbox[i] = s;
		inv_sbox[s] = (u8)i;
	}
	tables_ready = 1;
}

typedef struct
{
	u8 rk[(ROUNDS + 1) * BLOCK];
} aes_key;

static void expand_key(const u8 key[BLOCK], aes_key *k)
{
	u8 rcon = 1;
	int i;
	init_tables();
	memcpy(k->rk, key, BLOCK);
	for (i = 4; i < 4 * (ROUNDS + 1); i++)
	{
		u8 t[4];
		memcpy(t, k->rk + (i - 1) * 4, 4);
		if (i % 4 == 0)
		{
			u8 f = t[0];
			t[0] = (u8)(sbox[t[1]] ^ rcon);
			t[1] = sbox[t[2]];
			t[2] = sbox[t[3]];
			t[3] = sbox[f];
			rcon = xtime(rcon);
		}
		k->rk[i * 4 + 0] = (u8)(k->rk[(i - 4) * 4 + 0] ^ t[0]);
		k->rk[i * 4 + 1] = (u8)(k->rk[(i - 4) * 4 + 1] ^ t[1]);
		k->rk[i * 4 + 2] = (u8)(k->rk[(i - 4) * 4 + 2] ^ t[2]);
		k->rk[i * 4 + 3] = (u8)(k->rk[(i - 4) * 4 + 3] ^ t[3]);
	}
}

static void add_round_key(u8 s[BLOCK], const u8 *rk)
{
	int i;
	for (i = 0; i < BLOCK; i++)
		s[i] ^= rk[i];
}

/* The state is column-major: byte r + 4c is row r of column c. */
static void shift_rows(u8 s[BLOCK], int inverse)
{
	u8 t[BLOCK];
	int r, c;
	for (r = 0; r < 4; r++)
		for (c = 0; c < 4; c++)
		{
			if (inverse)
				t[r + 4 * ((c + r) % 4)] = s[r + 4 * c];
			else
				t[r + 4 * c] = s[r + 4 * ((c + r) % 4)];
		}
	memcpy(s, t, BLOCK);
}

static void mix_columns(u8 s[BLOCK], int inverse)
{
	int c;
	for (c = 0; c < 4; c++)
	{
		u8 *col = s + 4 * c;
		u8 a0 = col[0], a1 = col[1], a2 = col[2], a3 = col[3];
		if (inverse)
		{
			col[0] = (u8)(gmul(a0, 14) ^ gmul(a1, 11) ^ gmul(a2, 13) ^ gmul(a3, 9));
			col[1] = (u8)(gmul(a0, 9) ^ gmul(a1, 14) ^ gmul(a2, 11) ^ gmul(a3, 13));
			col[2] = (u8)(gmul(a0, 13) ^ gmul(a1, 9) ^ gmul(a2, 14) ^ gmul(a3, 11));
			col[3] = (u8)(gmul(a0, 11) ^ gmul(a1, 13) ^ gmul(a2, 9) ^ gmul(a3, 14));
		}
		else
		{
			col[0] = (u8)(xtime(a0) ^ (xtime(a1) ^ a1) ^ a2 ^ a3);
			col[1] = (u8)(a0 ^ xtime(a1) ^ (xtime(a2) ^ a2) ^ a3);
			col[2] = (u8)(a0 ^ a1 ^ xtime(a2) ^ (xtime(a3) ^ a3));
			col[3] = (u8)((xtime(a0) ^ a0) ^ a1 ^ a2 ^ xtime(a3));
		}
	}
}

static void encrypt_block(const aes_key *k, const u8 in[BLOCK], u8 out[BLOCK])
{
	u8 s[BLOCK];
	int round, i;
	memcpy(s, in, BLOCK);
	add_round_key(s, k->rk);
	for (round = 1; round <= ROUNDS; round++)
	{
		for (i = 0; i < BLOCK; i++)
			s[i] = sbox[s[i]];
		shift_rows(s, 0);
		if (round != ROUNDS)
			mix_columns(s, 0);
		add_round_key(s, k->rk + round * BLOCK);
	}
	memcpy(out, s, BLOCK);
}

static void decrypt_block(const aes_key *k, const u8 in[BLOCK], u8 out[BLOCK])
{
	u8 s[BLOCK];
	int round, i;
	memcpy(s, in, BLOCK);
	add_round_key(s, k->rk + ROUNDS * BLOCK);
	for (round = ROUNDS - 1; round >= 0; round--)
	{
		shift_rows(s, 1);
		for (i = 0; i < BLOCK; i++)
			s[i] = inv_sbox[s[i]];
		add_round_key(s, k->rk + round * BLOCK);
		if (round != 0)
			mix_columns(s, 1);
	}
	memcpy(out, s, BLOCK);
}

/*
 * CBC over whole blocks, then the short tail XORed with E(last cipher block). src and dest may be
 * the same buffer. Returns the number of bytes written, which is always size.
 */
static int cipher(const aes_key *k, const u8 *src, int size, u8 *dest, const u8 *iv, int encrypt)
{
	u8 chain[BLOCK], block[BLOCK], next[BLOCK];
	int pos = 0, i;
	if (iv != NULL)
		memcpy(chain, iv, BLOCK);
	else
		memset(chain, 0, BLOCK);
	for (; pos + BLOCK <= size; pos += BLOCK)
	{
		if (encrypt)
		{
			for (i = 0; i < BLOCK; i++)
				block[i] = (u8)(src[pos + i] ^ chain[i]);
			encrypt_block(k, block, dest + pos);
			memcpy(chain, dest + pos, BLOCK);
		}
		else
		{
			memcpy(next, src + pos, BLOCK);
			decrypt_block(k, next, block);
			for (i = 0; i < BLOCK; i++)
				dest[pos + i] = (u8)(block[i] ^ chain[i]);
			memcpy(chain, next, BLOCK);
		}
	}
	if (pos < size)
	{
		encrypt_block(k, chain, block);
		for (i = 0; pos + i < size; i++)
			dest[pos + i] = (u8)(src[pos + i] ^ block[i]);
	}
	return size;
}

static const aes_key *stream_key(void)
{
	static aes_key key;
	static int ready = 0;
	if (!ready)
	{
		expand_key(base_key, &key);
		ready = 1;
	}
	return &key;
}

int SetService(int service)
{
	current_service = service;
	return 0;
}

int Crypt(u8 *data, int size, void **buffer, int *count, int direction)
{
	aes_key key;
	u8 service_key[BLOCK];
	u8 *out;
	int i;
	*buffer = NULL;
	*count = 0;
	if (data == NULL || size <= 0)
		return -1;
	for (i = 0; i < BLOCK; i++)
		service_key[i] = (u8)(base_key[i] ^ (u8)(current_service >> (8 * (i % 4))));
	expand_key(service_key, &key);
	/* Freed by the caller with Marshal.FreeCoTaskMem, which is free() under Mono. */
	out = (u8 *)malloc((size_t)size);
	if (out == NULL)
		return -1;
	cipher(&key, data, size, out, NULL, direction == 0);
	*buffer = out;
	*count = size;
	return 0;
}

static int block_call(const u8 *src, int srcOffset, int srcSize, u8 *dest, int destOffset,
	const u8 *iv, int encrypt, int final)
{
	if (src == NULL || dest == NULL || iv == NULL || srcOffset < 0 || destOffset < 0 || srcSize < 0)
		return -1;
	if (final ? srcSize > BLOCK : srcSize % BLOCK != 0)
		return -1;
	return cipher(stream_key(), src + srcOffset, srcSize, dest + destOffset, iv, encrypt);
}

int EncryptBlock(const u8 *src, int srcOffset, int srcSize, u8 *dest, int destOffset, const u8 *initVector)
{
	return block_call(src, srcOffset, srcSize, dest, destOffset, initVector, 1, 0);
}

int DecryptBlock(const u8 *src, int srcOffset, int srcSize, u8 *dest, int destOffset, const u8 *initVector)
{
	return block_call(src, srcOffset, srcSize, dest, destOffset, initVector, 0, 0);
}

int EncryptFinalBlock(const u8 *src, int srcOffset, int srcSize, u8 *dest, int destOffset, const u8 *initVector)
{
	return block_call(src, srcOffset, srcSize, dest, destOffset, initVector, 1, 1);
}

int DecryptFinalBlock(const u8 *src, int srcOffset, int srcSize, u8 *dest, int destOffset, const u8 *initVector)
{
	return block_call(src, srcOffset, srcSize, dest, destOffset, initVector, 0, 1);
}
