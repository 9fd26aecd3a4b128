// Stand-in for the SimplexNoiseGenerator script (3D simplex noise summed over octaves), used by
// PerlinSprite to draw the wind height map.
using UnityEngine;

public class SimplexNoiseGenerator
{
	// The twelve gradient directions: the midpoints of a cube's edges.
	private static readonly int[,] _gradients =
	{
		{ 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
		{ 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
		{ 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 },
	};

	private const float _skew = 1f / 3f;
	private const float _unskew = 1f / 6f;

	private readonly int[] _perm = new int[512];

	/// <summary>The default table: the same noise on every run.</summary>
	public SimplexNoiseGenerator() : this(new int[0])
	{
	}

	/// <summary>A table shuffled from the seed values, so equal seeds give equal noise.</summary>
	public SimplexNoiseGenerator(int[] p_seed)
	{
		int hash = 17;
		for (int i = 0; i < p_seed.Length; ++i)
		{
			hash = unchecked(hash * 31 + p_seed[i]);
		}
		System.Random random = new System.Random(hash);

		int[] table = new int[256];
		for (int i = 0; i < 256; ++i)
		{
			table[i] = i;
		}
		for (int i = 255; i > 0; --i)
		{
			int j = random.Next(i + 1);
			int swap = table[i];
			table[i] = table[j];
			table[j] = swap;
		}
		for (int i = 0; i < 512; ++i)
		{
			_perm[i] = table[i & 255];
		}
	}

	/// <summary>
	/// Octaves of noise at (x, y, z) / multiplier: each octave's frequency is the previous one's
	/// times lacunarity and its weight the previous one's times persistence. The weighted sum is
	/// divided by the total weight and scaled by amplitude, so it stays within -amplitude..amplitude.
	/// </summary>
	public float coherentNoise(float x, float y, float z, int octaves, int multiplier, float amplitude, float lacunarity, float persistence)
	{
		float scale = multiplier != 0 ? 1f / multiplier : 1f;
		float frequency = 1f;
		float weight = 1f;
		float total_weight = 0f;
		float sum = 0f;
		for (int o = 0; o < octaves; ++o)
		{
			sum += Noise(x * scale * frequency, y * scale * frequency, z * scale * frequency) * weight;
			total_weight += weight;
			frequency *= lacunarity;
			weight *= persistence;
		}
		return total_weight > 0f ? amplitude * sum / total_weight : 0f;
	}

	/// <summary>3D simplex noise in about -1..1.</summary>
	private float Noise(float p_x, float p_y, float p_z)
	{
		// Which skewed cube the point is in, and the point relative to the cube's origin corner.
		float s = (p_x + p_y + p_z) * _skew;
		int i = Mathf.FloorToInt(p_x + s);
		int j = Mathf.FloorToInt(p_y + s);
		int k = Mathf.FloorToInt(p_z + s);
		float t = (i + j + k) * _unskew;
		float x0 = p_x - (i - t);
		float y0 = p_y - (j - t);
		float z0 = p_z - (k - t);

		// The cube splits into six tetrahedra; the order of the offsets picks the one holding the point.
		int i1, j1, k1, i2, j2, k2;
		if (x0 >= y0)
		{
			if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
			else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
			else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
		}
		else
		{
			if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
			else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
			else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
		}

		int ii = i & 255;
		int jj = j & 255;
		int kk = k & 255;

		float n = Corner(x0, y0, z0, ii, jj, kk)
			+ Corner(x0 - i1 + _unskew, y0 - j1 + _unskew, z0 - k1 + _unskew, ii + i1, jj + j1, kk + k1)
			+ Corner(x0 - i2 + 2f * _unskew, y0 - j2 + 2f * _unskew, z0 - k2 + 2f * _unskew, ii + i2, jj + j2, kk + k2)
			+ Corner(x0 - 1f + 3f * _unskew, y0 - 1f + 3f * _unskew, z0 - 1f + 3f * _unskew, ii + 1, jj + 1, kk + 1);
		return 32f * n;
	}

	// One corner's share: its gradient dotted with the offset, faded out by distance.
	private float Corner(float p_x, float p_y, float p_z, int p_i, int p_j, int p_k)
	{
		float falloff = 0.6f - p_x * p_x - p_y * p_y - p_z * p_z;
		if (falloff <= 0f)
		{
			return 0f;
		}
		int g = _perm[p_i + _perm[p_j + _perm[p_k]]] % 12;
		float dot = _gradients[g, 0] * p_x + _gradients[g, 1] * p_y + _gradients[g, 2] * p_z;
		falloff *= falloff;
		return falloff * falloff * dot;
	}
}
