/*
 * Keeps a fixed-length queue of upcoming shots, each a bonus type paired with a color index, and
 * fires the front entry when Fire finds the cooldown over, BonusHandler allowing it and no laser
 * burst pending. A bomb fires three bullets fanned by BonusBomb.angle. A laser queues bursts that
 * the looping laser timer releases through FireLaserBurst, and anything else fires one bullet.
 * Update applies each burst's hit through a wide cast of the line of sight and, while a color
 * bonus is loaded, marks every element sharing the aimed-at color. CheckBulletsValidity keeps
 * queued colors among those still in the level, and UpdateLineOfSightAndPreview repaints the aim
 * lines and previews from the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cannon : CachedMonoBehaviour
{
    /// <summary>
    /// Square sizes passed to SetDimensions for UI bonus previews: the small one for bomb and color
    /// entries, the big one for laser entries.
    /// </summary>
    private const int _bonus_preview_ui_size_small = 18;
    private const int _bonus_preview_ui_size_big = 28;

    public GameObject fire_point;
    public Vector3 fire_direction;
    public float fire_speed;
    public float fire_cooldown;

    /// <summary>
    /// Per-slot preview lists, indexed in parallel with next_bullets; the count of
    /// bullet_previews_ig sets the queue length, and UpdateLineOfSightAndPreview indexes the other
    /// three lists up to that count, so they need at least as many entries.
    /// </summary>
    public List<SpriteRenderer> bullet_previews_ig;
    public List<SpriteRenderer> bonus_previews_ig;
    public List<UISprite> bullet_previews_ui;
    public List<UISprite> bonus_previews_ui;
    public LineOfSight line_of_sight;
    /// <summary>
    /// Index 0 is aimed at +BonusBomb.angle and index 1 at -BonusBomb.angle, matching the outer
    /// bomb bullets; they are shown only while a bomb is at the queue front.
    /// </summary>
    public List<LineOfSight> side_lines_of_sight;
    public ParticleSystem bolt_particles;
    public ParticleSystem preview_bolt_particles;

    public GameObject missile_load;
    public SpriteRenderer missile_load_sprite_renderer;

    /// <summary>
    /// Laser bursts still to be released by the laser timer; while above zero, Fire refuses to
    /// shoot and UpdateLineOfSightAndPreview does nothing.
    /// </summary>
    private int _lasers_remaining;
    /// <summary>
    /// Seconds left in the current burst during which Update keeps looking for a hit.
    /// </summary>
    private float _laser_lingering;
    /// <summary>
    /// Set when a burst starts and cleared by its first hit, so each burst destroys at most one
    /// target.
    /// </summary>
    private bool _laser_hit_available;

    /// <summary>
    /// Upcoming shots, front first: First is the bonus type (NONE for a plain ball) and Second the
    /// color index, which is -1 for entries pushed by LoadBonus.
    /// </summary>
    private List<Tuple<BonusHandler.BONUS_TYPE, int>> next_bullets;
    private EventTimer _timer_fire_cooldown;
    private EventTimer _timer_laser_loop;
    /// <summary>
    /// Only CheckBulletsValidity creates this, and only once some color remains; LoadRandomBullet
    /// needs it to exist.
    /// </summary>
    private BallBagRandom _rng_color;
    /// <summary>
    /// Remaining-color count the bag was last built for; the -1 start forces a build on the first
    /// check.
    /// </summary>
    private int _last_color_size = -1;
    private Vector3 _bonus_preview_ui_angle_base = Vector3.zero;
    /// <summary>
    /// Rotation given to a bomb preview in UI slot 0; other slots and bonus types use the zero
    /// angle.
    /// </summary>
    private Vector3 _bonus_preview_ui_angle_lean = new Vector3(0.0f, 0.0f, 55.0f);

    #region Singleton

    private static Cannon _instance = null;
    public static Cannon Instance { get { return _instance; } }

    public override void Awake()
    {
        base.Awake();
        // The last instance to wake replaces any earlier one; other components reach the cannon
        // through Instance.
        _instance = this;
    }

    #endregion

    public void Start()
    {
        _timer_fire_cooldown = EventTimer.CreateTimer(fire_cooldown, 1.0f, true, false, null, false, false);
        _timer_laser_loop = EventTimer.CreateTimer(BonusLaser.cooldown, 0.0f, true, true, null, false, false);
        // Each end of the looping laser timer releases one burst; FireLaserBurst ignores the tick
        // once no bursts remain.
        _timer_laser_loop.SubscribeEnd(FireLaserBurst);

        next_bullets = new List<Tuple<BonusHandler.BONUS_TYPE, int>>();
        // Steps 0 and 2 aim the side lines with the same rotations Fire gives the outer bomb
        // bullets, and step 1 aims the main line straight along fire_direction.
        for (int i = 0; i < 3; ++i)
        {
            switch (i)
            {
                case 0:
                    side_lines_of_sight[0].Direction = Quaternion.Euler(0.0f, 0.0f, BonusBomb.angle) * fire_direction;
                    break;
                case 1:
                    line_of_sight.Direction = fire_direction;
                    break;
                case 2:
                    side_lines_of_sight[1].Direction = Quaternion.Euler(0.0f, 0.0f, -BonusBomb.angle) * fire_direction;
                    break;
            }
        }
        // Must come before LoadRandomBullet because it builds _rng_color; with the queue still
        // empty, building the bag is all it does here.
        CheckBulletsValidity();

        // Fills the queue with one plain ball per in-game preview slot; Fire and LoadBonus then
        // keep that length.
        for (int i = 0; i < bullet_previews_ig.Count; ++i)
            LoadRandomBullet();
        UpdateLineOfSightAndPreview();
    }

    ~Cannon()
    {
        _timer_laser_loop.UnsubscribeEnd(FireLaserBurst);
    }

    public void Update()
    {
        // Remaining colors are rechecked every 10th frame rather than every frame.
        if (Time.frameCount % 10 == 0)
        {
            CheckBulletsValidity();
        }

        GameObject element = null;
        // Runs only during a burst that has not hit yet; after a hit, or once the lingering time
        // runs out, this block is skipped until the next burst.
        if (_laser_hit_available && _laser_lingering > 0.0f)
        {
            _laser_lingering -= Time.deltaTime;

            element = null;
            // Casts along the aim with the laser's width; slots past the real hits have a null
            // collider and are skipped below.
            RaycastHit2D[] hits = line_of_sight.GetElementsInSight(BonusLaser.width);
            // Stops at the first result tagged SplineElement or FixedBall; results with other tags
            // are passed over and the loop moves on.
            for (int i = 0; i < hits.Length && _laser_hit_available; ++i)
            {
                if (hits[i].collider != null)
                {
                    element = hits[i].collider.gameObject;
                    switch (element.tag)
                    {
                        case "SplineElement":
                            SplineElement splineElement = element.GetComponent<SplineElement>();
                            splineElement.ExplodeAndSetUnstableAround(5);
                            // The impact effect goes one unit along -Vector3.forward from the
                            // element, at a lower z than the element.
                            Pool.Instance.GetInstance("FX_LaserImpact").transform.position = splineElement.transform.position - Vector3.forward;
                            _laser_hit_available = false;
                            break;
                        case "FixedBall":
                            FixedElement fixedElement = element.GetComponent<FixedElement>();
                            fixedElement.StartExplosion(true);
                            Pool.Instance.GetInstance("FX_LaserImpact").transform.position = fixedElement.transform.position - Vector3.forward;
                            _laser_hit_available = false;
                            break;
                    }
                }
            }
            // Plays once per burst, since the outer block is not entered again after a hit.
            if (!_laser_hit_available)
                SoundManager.Instance.PlaySound("sfx_ingame_bonus_laserexplose");
            // After the last burst ends, by hit or by timeout, the aim line is collapsed and
            // re-shown 0.25 s after any lingering time left; e.g. a hit with 0.4 s left re-enables
            // it after 0.65 s. The preview refresh now runs because no bursts remain.
            if (_lasers_remaining == 0 && (_laser_lingering <= 0.0f || !_laser_hit_available))
            {
                line_of_sight.Recenter();
                Invoke("EnableLineOfSight", _laser_lingering + 0.25f);
                UpdateLineOfSightAndPreview();
            }
        }

        // While a color bonus is loaded, the line and missile tint cycle through hues: PingPong(t
        // / 2, 1) climbs from 0 to 1 over 2 s and falls back over the next 2 s.
        if (next_bullets[0].First == BonusHandler.BONUS_TYPE.COLOR)
        {
            var color = ColorHSV.FromHsv(Mathf.PingPong(Time.timeSinceLevelLoad / 2.0f, 1.0f), 0.5f, 1.0f, 1.0f);
            line_of_sight.SetColor(color);
            missile_load_sprite_renderer.color = color;
            // The element under a 1-unit-wide cast picks the color; colorIndex stays -1 when
            // nothing is hit or the hit has neither component.
            element = line_of_sight.GetClosestElementInSight(1.0f);
            int colorIndex = -1;
            if (element != null)
            {
                var splineElementL = element.GetComponent<SplineElement>();
                if (splineElementL != null)
                    colorIndex = splineElementL.GetColor();
                else
                    {
                        var fixedElementL = element.GetComponent<FixedElement>();
                        if (fixedElementL != null)
                            colorIndex = fixedElementL.GetColor();
                    }
            }
            // Marks every spline and fixed element of the aimed color, repeated each frame the
            // color bonus stays at the front.
            if (colorIndex != -1)
            {
                foreach (SplineElement splineElementL in Spline.Instance.SplineElements)
                    if (splineElementL.GetColor() == colorIndex)
                        splineElementL.Mark();
                for (int i = 0; i < FixedBase.Instance.FixedElements.Count; ++i)
                    if (FixedBase.Instance.FixedElements[i].GetColor() == colorIndex)
                        FixedBase.Instance.FixedElements[i].Mark();
            }
        }
    }

    public void FireLaserBurst()
    {
        // A timer tick with no bursts left does nothing.
        if (_lasers_remaining > 0)
        {
            _lasers_remaining--;
            bolt_particles.Play();
            _laser_lingering = BonusLaser.lingering;
            _laser_hit_available = true;
            // Hides the aim line while the bolt lingers; Update re-enables it through
            // EnableLineOfSight after the last burst.
            line_of_sight.gameObject.SetActive(false);
            SoundManager.Instance.PlaySound("sfx_ingame_bonus_lasershoot_short");
        }
    }

    public void Fire()
    {
        // All three must hold: cooldown over, BonusHandler.CanFire true, and no laser bursts still
        // queued.
        if (_timer_fire_cooldown.HasEnded && BonusHandler.Instance.CanFire() && _lasers_remaining == 0)
        {
            _timer_fire_cooldown.Start();
            if (next_bullets[0].First == BonusHandler.BONUS_TYPE.BOMB)
            {
                // The three bullets share the front entry's type and color; steps 0 and 2 use the
                // rotations Start gave the side lines, and step 1 fires straight.
                for (int i = 0; i < 3; ++i)
                {
                    var bullet = Pool.Instance.GetInstance("Bullet").GetComponent<Bullet>();
                    bullet.transform.position = fire_point.transform.position;
                    bullet.BonusType = next_bullets[0].First;
                    bullet.SetColor(next_bullets[0].Second);
                    bullet.BaseSpeed = fire_speed;

                    switch (i)
                    {
                        case 0:
                            bullet.Direction = Quaternion.Euler(0.0f, 0.0f, BonusBomb.angle) * fire_direction;
                            break;
                        case 1:
                            bullet.Direction = fire_direction;
                            break;
                        case 2:
                            bullet.Direction = Quaternion.Euler(0.0f, 0.0f, -BonusBomb.angle) * fire_direction;
                            break;
                    }
                }
                SoundManager.Instance.PlaySound("sfx_ingame_bonus_canonshoot");
            }
            else if (next_bullets[0].First == BonusHandler.BONUS_TYPE.LASER)
            {
                // A laser fires no bullet. It adds BonusLaser.occurrences bursts, which the laser
                // loop timer then releases one at a time.
                _lasers_remaining += BonusLaser.occurrences;
                _timer_laser_loop.Start(null, 0.9f);
            }
            else
            {
                var bullet = Pool.Instance.GetInstance("Bullet").GetComponent<Bullet>();
                bullet.transform.position = fire_point.transform.position;
                bullet.Direction = fire_direction;
                bullet.BaseSpeed = fire_speed;
                bullet.BonusType = next_bullets[0].First;
                bullet.SetColor(next_bullets[0].Second);
                SoundManager.Instance.PlaySound("sfx_ingame_launch");
            }

            // Dropping the front and appending a random plain ball keeps the queue length. After a
            // laser, the refresh below does nothing because bursts remain; Update refreshes once
            // they end.
            next_bullets.RemoveAt(0);
            LoadRandomBullet();
            UpdateLineOfSightAndPreview();
        }
    }

    public void OnTriggerEnter2D(Collider2D p_collider)
    {
        BonusPickup bp = null;
        // The assignment sits inside the test: the body runs when the collider carries a
        // BonusPickup, through Unity's object-to-bool conversion.
        if (bp = p_collider.gameObject.GetComponent<BonusPickup>())
        {
            BonusHandler.Instance.PickUpBonus(bp.Type);
            LevelLoad.Instance.PushBonusPickupCount();
            bp.Dispose();
        }
    }

    public void LoadBonus(BonusHandler.BONUS_TYPE p_type)
    {
        // The bonus goes to the front with color -1 and the last entry is dropped, which keeps the
        // queue length; the dropped entry is lost.
        next_bullets.Insert(0, new Tuple<BonusHandler.BONUS_TYPE, int>(p_type, -1));
        next_bullets.RemoveAt(next_bullets.Count - 1);
        UpdateLineOfSightAndPreview();
    }

    public void CheckBulletsValidity()
    {
        LevelLoad.Instance.CurrentLevel.UpdateRemainingColors();
        List<int> remainingColors = LevelLoad.Instance.CurrentLevel.GetRemainingColors();
        // Acts only when the number of remaining colors has changed and is above zero; an empty
        // list leaves the old bag and queue as they are.
        if (_last_color_size != remainingColors.Count && remainingColors.Count > 0)
        {
            _last_color_size = remainingColors.Count;
            // The bag is rebuilt from the current colors, then each queued entry whose color is no
            // longer listed gets a new pick. Example: queue colors 0, 2, 2 with remaining colors 0
            // and 1 redraws the last two.
            _rng_color = new BallBagRandom(remainingColors.ToArray(), 2);
            bool updatePreview = false;
            for (int i = 0; i < next_bullets.Count; ++i)
            {
                if (!remainingColors.Contains(next_bullets[i].Second))
                {
                    next_bullets[i].Second = _rng_color.PickValue();
                    updatePreview = true;
                }
            }
            if (updatePreview)
                UpdateLineOfSightAndPreview();
        }
    }

    private void LoadRandomBullet()
    {
        // New entries are always plain balls; bonuses enter the queue only through LoadBonus.
        next_bullets.Add(new Tuple<BonusHandler.BONUS_TYPE, int>(BonusHandler.BONUS_TYPE.NONE, _rng_color.PickValue()));
    }

    private void EnableLineOfSight()
    {
        line_of_sight.gameObject.SetActive(true);
    }

    private void UpdateLineOfSightAndPreview()
    {
        // Skipped while laser bursts remain, so the aim color and previews keep their state until
        // Update's end-of-burst refresh.
        if (_lasers_remaining == 0)
        {
            Color current_color = Color.white;

            // The aim color comes from the front type. A plain ball uses the palette color, a bomb
            // uses gray, and a laser uses cyan scaled by 0.8, which scales alpha too. A color
            // bonus uses white, and Update overrides its hue each frame.
            switch (next_bullets[0].First)
            {
                case BonusHandler.BONUS_TYPE.NONE:
                    current_color = TextureLoader.Instance.colors[next_bullets[0].Second];
                    break;
                case BonusHandler.BONUS_TYPE.BOMB:
                    current_color = Color.gray;
                    break;
                case BonusHandler.BONUS_TYPE.LASER:
                    current_color = Color.cyan * 0.8f;
                    break;
                case BonusHandler.BONUS_TYPE.COLOR:
                    current_color = Color.white;
                    break;
            }

            line_of_sight.SetColor(current_color);
            for (int i = 0; i < side_lines_of_sight.Count; ++i)
            {
                if (next_bullets[0].First == BonusHandler.BONUS_TYPE.BOMB)
                {
                    side_lines_of_sight[i].gameObject.SetActive(true);
                    side_lines_of_sight[i].SetColor(current_color);
                }
                else
                    side_lines_of_sight[i].gameObject.SetActive(false);
            }

            // Refreshes one slot per in-game preview from next_bullets at the same index; plain
            // balls here use textures_colors rather than colors.
            for (int i = 0; i < this.bullet_previews_ig.Count; ++i)
            {
                switch (next_bullets[i].First)
                {
                    case BonusHandler.BONUS_TYPE.NONE:
                        bonus_previews_ig[i].gameObject.SetActive(false);
                        bullet_previews_ig[i].gameObject.SetActive(true);
                        bullet_previews_ig[i].sprite = TextureLoader.Instance.base_sprite;
                        bullet_previews_ig[i].color = TextureLoader.Instance.textures_colors[next_bullets[i].Second];
                        bullet_previews_ui[i].color = TextureLoader.Instance.textures_colors[next_bullets[i].Second];
                        bullet_previews_ui[i].gameObject.SetActive(true);
                        bonus_previews_ui[i].gameObject.SetActive(false);
                        break;
                    case BonusHandler.BONUS_TYPE.BOMB:
                        bonus_previews_ig[i].gameObject.SetActive(true);
                        bonus_previews_ig[i].sprite = TextureLoader.Instance.bomb_sprite;
                        bonus_previews_ig[i].color = Color.white;
                        bonus_previews_ig[i].transform.localScale = Vector3.one;
                        bullet_previews_ig[i].gameObject.SetActive(false);
                        bullet_previews_ui[i].gameObject.SetActive(false);
                        bonus_previews_ui[i].gameObject.SetActive(true);
                        bonus_previews_ui[i].spriteName = "spr_bonus_cannon";
                        // Only a bomb in slot 0 gets the leaned rotation.
                        bonus_previews_ui[i].transform.rotation = Quaternion.Euler(i == 0 ? _bonus_preview_ui_angle_lean : _bonus_preview_ui_angle_base);
                        bonus_previews_ui[i].SetDimensions(_bonus_preview_ui_size_small, _bonus_preview_ui_size_small);
                        break;
                    case BonusHandler.BONUS_TYPE.LASER:

                        // In slot 0 the in-game laser sprite stays hidden; the front laser is
                        // shown by preview_bolt_particles below instead.
                        if(i == 0)
                            bonus_previews_ig[i].gameObject.SetActive(false);
                        else
                        {
                            bonus_previews_ig[i].gameObject.SetActive(true);
                            bonus_previews_ig[i].color = Color.white;
                            bonus_previews_ig[i].sprite = TextureLoader.Instance.GetBonusPickupSprite(BonusHandler.BONUS_TYPE.LASER);
                            bonus_previews_ig[i].transform.localScale = Vector3.one;
                        }

                        bullet_previews_ig[i].gameObject.SetActive(false);
                        bullet_previews_ui[i].gameObject.SetActive(false);
                        bonus_previews_ui[i].gameObject.SetActive(true);
                        bonus_previews_ui[i].spriteName = "spr_bonus_laser";
                        bonus_previews_ui[i].transform.rotation = Quaternion.Euler(_bonus_preview_ui_angle_base);
                        bonus_previews_ui[i].SetDimensions(_bonus_preview_ui_size_big, _bonus_preview_ui_size_big);
                        break;
                    case BonusHandler.BONUS_TYPE.COLOR:

                        // In slot 0 the in-game missile sprite stays hidden; the front color bonus
                        // is shown by missile_load below instead.
                        if(i == 0)
                            bonus_previews_ig[i].gameObject.SetActive(false);
                        else
                        {
                            bonus_previews_ig[i].gameObject.SetActive(true);
                            bonus_previews_ig[i].color = Color.white;
                            bonus_previews_ig[i].sprite = TextureLoader.Instance.missile_sprite;
                            bonus_previews_ig[i].transform.localScale = Vector3.one * 0.25f;
                        }
                        
                        bullet_previews_ig[i].gameObject.SetActive(false);
                        bullet_previews_ui[i].gameObject.SetActive(false);
                        bonus_previews_ui[i].gameObject.SetActive(true);
                        bonus_previews_ui[i].spriteName = "spr_bonus_colorcrush";
                        bonus_previews_ui[i].transform.rotation = Quaternion.Euler(_bonus_preview_ui_angle_base);
                        bonus_previews_ui[i].SetDimensions(_bonus_preview_ui_size_small, _bonus_preview_ui_size_small);
                        break;
                }
            }

            if (next_bullets[0].First == BonusHandler.BONUS_TYPE.LASER)
                preview_bolt_particles.gameObject.SetActive(true);
            else
                preview_bolt_particles.gameObject.SetActive(false);

            if (next_bullets[0].First == BonusHandler.BONUS_TYPE.COLOR)
                missile_load.SetActive(true);
            else
                missile_load.SetActive(false);
        }
    }
}
