using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the ball colours and the sprites shared by the level's objects. colors[i] is colour i as
/// effects show it; textures_colors[i] is the tint that the white ball sprites take for colour i.
/// </summary>
public class TextureLoader : MonoBehaviour
{
    static TextureLoader _instance = null;
    public static TextureLoader Instance { get { return _instance; } }

    public List<Color> colors;
    public List<Color> textures_colors;
    /// <summary>
    /// Only the first nb_colors colours are drawn by GetRandomColor.
    /// </summary>
    public int nb_colors;

    public Sprite base_sprite;
    public Sprite bomb_sprite;
    public Sprite missile_sprite;
    /// <summary>
    /// Open, half-closed and closed eyes.
    /// </summary>
    public Sprite[] eye_blink;
    public Sprite[] eye_blink_animal;
    /// <summary>
    /// One pickup sprite per BonusHandler.BONUS_TYPE, indexed by its value (NONE unused).
    /// </summary>
    public Sprite[] bonus_pickup_sprites;

    public void Awake()
    {
        _instance = this;
        FillDefaults();
    }

    /// <summary>
    /// Called by the level before it is played. Empty colour tables get six plain colours, the
    /// tints default to the colours, and every colour is in play until the level says otherwise.
    /// </summary>
    public void Init()
    {
        _instance = this;
        FillDefaults();
    }

    void FillDefaults()
    {
        if (colors == null || colors.Count == 0)
            colors = new List<Color> { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta, Color.cyan };

        if (textures_colors == null || textures_colors.Count < colors.Count)
            textures_colors = new List<Color>(colors);

        if (eye_blink == null || eye_blink.Length < 3)
            eye_blink = new Sprite[3];

        if (eye_blink_animal == null || eye_blink_animal.Length < 3)
            eye_blink_animal = new Sprite[3];

        nb_colors = colors.Count;
    }

    public int GetRandomColor()
    {
        return Random.Range(0, nb_colors);
    }

    public Sprite GetBonusPickupSprite(BonusHandler.BONUS_TYPE p_type)
    {
        int index = (int)p_type;
        if (bonus_pickup_sprites == null || index < 0 || index >= bonus_pickup_sprites.Length)
            return null;

        return bonus_pickup_sprites[index];
    }
}
