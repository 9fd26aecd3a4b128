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
        Init();
    }

    /// <summary>
    /// Called by the level before it is played, so the level's objects read this one's tables (the
    /// scene sets them).
    /// </summary>
    public void Init()
    {
        _instance = this;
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
