/*
 * Converts between Unity Colors and HSV. FromHsvInt takes hue in degrees and saturation and value
 * as 0–255 integers, normalizes them and passes them to FromHsv. The extension methods read a
 * Color back into the same integer scales, and Offset goes through both directions to shift a
 * color.
 */
namespace UnityEngine
{
    public static class ColorHSV
    {
        public static Color FromHsvInt(int p_hue, int p_saturation, int p_value)
        {
            // Hue wraps around the circle, so 400 becomes 40 and -30 becomes 330.
            while (p_hue >= 360)
            {
                p_hue -= 360;
            }

            while (p_hue < 0)
            {
                p_hue += 360;
            }

            // Saturation and value are clamped to 0–255 instead of being wrapped like hue.
            if (p_saturation > 255)
            {
                p_saturation = 255;
            }

            if (p_saturation < 0)
            {
                p_saturation = 0;
            }

            if (p_value > 255)
            {
                p_value = 255;
            }

            if (p_value < 0)
            {
                p_value = 0;
            }

            // Alpha is always 1 on this path.
            return FromHsv(p_hue / 360f, p_saturation / 255f, p_value / 255f, 1f);
        }

        public static Color FromHsv(float p_hue, float p_saturation, float p_value, float p_alpha = 1f)
        {
            p_hue = Mathf.Clamp01(p_hue);
            p_saturation = Mathf.Clamp01(p_saturation);
            p_value = Mathf.Clamp01(p_value);

            p_hue *= 360;

            Color result = Color.clear;

            // With zero saturation the hue has no effect, and every channel equals the value,
            // giving a grey.
            if (p_saturation == 0)
            {
                result = new Color(p_value, p_value, p_value);
            }
            else
            {
                // The hue picks one of six 60-degree sectors, and remainder is the position inside
                // that sector.
                int hue_region = (int)(Mathf.Floor(p_hue / 60f) % 6);

                float remainder = p_hue / 60f - hue_region;

                // For example, hue 30° with s = 1 and v = 1 gives sector 0, remainder 0.5, p = 0,
                // q = 0.5, t = 0.5, which yields (1, 0.5, 0).
                float p = p_value * (1f - p_saturation);
                float q = p_value * (1f - remainder * p_saturation);
                float t = p_value * (1f - (1f - remainder) * p_saturation);

                float r = 0, g = 0, b = 0;

                switch (hue_region)
                {
                    case 0:
                        r = p_value;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = p_value;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = p_value;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = p_value;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = p_value;
                        break;
                    case 5:
                        r = p_value;
                        g = p;
                        b = q;
                        break;
                }

                result = new Color(r, g, b, p_alpha);
            }

            return result;
        }
    }

    public static class ColorExtension
    {
        /// <summary>
        /// Returns hue in whole degrees from whichever channel is largest; greys and black return 0.
        /// </summary>
        public static int Hue(this Color p_color)
        {
            float min = Mathf.Min(p_color.r, p_color.g, p_color.b);
            float max = Mathf.Max(p_color.r, p_color.g, p_color.b);
            // Black, white and greys have no dominant channel and return hue 0.
            if (max == min)
            {
                return 0;
            }

            float hue = 0;
            if (max == p_color.r)
            {
                // For example, (1, 0.5, 0) gives 60 * 0.5 / 1 = 30.
                hue = 60 * (p_color.g - p_color.b) / (max - min);
            }
            else if (max == p_color.g)
            {
                hue = 60 * (p_color.b - p_color.r) / (max - min) + 120;
            }
            else if (max == p_color.b)
            {
                hue = 60 * (p_color.r - p_color.g) / (max - min) + 240;
            }

            // When red is largest and blue exceeds green, the hue comes out negative, so (1, 0,
            // 0.5) gives -30, which becomes 330.
            if (hue < 0)
            {
                hue += 360;
            }

            return (int)Mathf.Round(hue);
        }

        public static int Saturation(this Color p_color)
        {
            float min = Mathf.Min(p_color.r, p_color.g, p_color.b);
            float max = Mathf.Max(p_color.r, p_color.g, p_color.b);
            if (max == 0)
            {
                return 0;
            }

            // The result is truncated rather than rounded, so (1, 0.5, 0) gives 255.
            return (int)(255 * (max - min) / max);
        }

        public static int Value(this Color p_color)
        {
            // This also truncates, so a largest channel of 0.5 gives 127.
            return (int)(255 * Mathf.Max(p_color.r, p_color.g, p_color.b));
        }

        public static Color Offset(this Color p_color, float p_offset_h, float p_offset_s, float p_offset_v)
        {
            // The hue offset is also multiplied by 255, so with hue 30 an offset of 0.1 gives
            // 55.5, truncated to 55 degrees.
            int hue = (int)(p_color.Hue() + p_offset_h * 255);
            int saturation = (int)(p_color.Saturation() + p_offset_s * 255);
            int val = (int)(p_color.Value() + p_offset_v * 255);

            // FromHsvInt wraps a hue that passes 360 and clamps saturation and value, so large
            // offsets still give a valid color.
            return ColorHSV.FromHsvInt(hue, saturation, val);
        }
    }
}
