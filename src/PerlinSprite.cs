/*
 * Builds a 400 by 200 grayscale sprite from layered simplex noise, seeded when a seed is given.
 * The noise value at each pixel sets red, green, blue and alpha alike. The texture is then
 * uploaded and wrapped in a sprite centered on its pivot.
 */
using UnityEngine;


public class PerlinSprite
{
    const int _width = 400;
    const int _height = 200;
    const int _octaves = 3;
    const int _multiplier = 50;
    const float _amplitude = 1;
    const float _lacunarity = 1.25f;
    const float _persistence = 1.5f;

    public static Sprite GetSprite(int[] p_seed = null)
    {
        Texture2D texture = new Texture2D(_width, _height, TextureFormat.ARGB32, false);
        Color[] colors = new Color[_width * _height];
        SimplexNoiseGenerator generator = (p_seed == null ? new SimplexNoiseGenerator() : new SimplexNoiseGenerator(p_seed));

        for (int i = 0; i < _width; i++)
        {
            for (int j = 0; j < _height; j++)
            {
                // Halving the noise and adding 0.5 maps a noise of -1 to 0 and a noise of 1 to 1.
                float value = 0.5f + (generator.coherentNoise(i, j, 0, _octaves, _multiplier, _amplitude, _lacunarity, _persistence) / 2);
                colors[j * _width + i] = new Color(value, value, value, value);
            }
        }

        texture.SetPixels(colors);
        texture.Apply();

        // At 128 pixels per unit, the sprite spans 3.125 by 1.5625 units.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, _width, _height), new Vector2(0.5f, 0.5f), 128);
        sprite.name = "PerlinHeightMap";
        return sprite;     
    }
}
