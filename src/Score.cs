/*
 * Turns explosions and flat awards into score. Explosions reported through PushExplosion within
 * the group cooldown form one group. When the group timer ends, the group adds a chain step and
 * its GetScore value to a pending sum. When the chain timer ends, that sum goes into TotalScore
 * and the combo and destroy achievements are checked. Each addition also fills a bonus gauge that
 * spawns a pickup at its target, while Update decays the gauge and its target and eases the shown
 * counter toward TotalScore.
 */
using System.Collections.Generic;
using UnityEngine;

public class Score : MonoBehaviour
{
    public UILabel text_total_score;
    public int base_value_per_ball;
    public int base_value_bonus_per_extra_ball;
    public int max_bonus_per_extra_ball;
    public int base_value_bonus_threshold;
    public float chain_multiplier;
    public float max_chains;
    public float popup_time_to_live;
    public float bonus_chain_cooldown;
    public float group_explosion_cooldown;
    public float bonus_gauge_progress_timeout;
    public float bonus_gauge_progress_decay;
    public List<float> bonus_gauge_targets;
    public float bonus_gauge_target_decay;

    #region Singleton

    private static Score _instance = null;
    public static Score Instance { get { return _instance; } }
    public void Awake() { _instance = this; }

    #endregion

    public int TotalScore { get; private set; }

    /// <summary>
    /// Per-chain counters: chain steps, explosions in the open group, pending score, and explosions
    /// over the whole chain.
    /// </summary>
    private int _cumulated_chain;
    private int _cumulated_explosions;
    private int _cumulated_score;
    private int _cumulated_explosions_through_chain;

    private EventTimer _timer_chain;
    private EventTimer _timer_group_explosion;
    private EventTimer _timer_group_explosion_ignore_sfx;
    public BallBagRandom _rng_sfx_1;
    public BallBagRandom _rng_sfx_2;
    public BallBagRandom _rng_sfx_3;

    private Vector3 _last_explosion_position;

    private List<Tuple<float, TextMesh>> _score_popups;

    /// <summary>
    /// Progress grows with each score increase; when it reaches the target, a pickup spawns and
    /// both values reset.
    /// </summary>
    private float _bonus_gauge_target;
    private float _bonus_gauge_progress;
    private float _time_since_last_bonus_gauge_refresh;

    private SmoothIncrement _score_counter;

    public void Start()
    {
        _score_popups = new List<Tuple<float, TextMesh>>();

        _timer_chain = EventTimer.CreateTimer(bonus_chain_cooldown, 1.0f, false, false, TimeUpChain);
        _timer_group_explosion = EventTimer.CreateTimer(group_explosion_cooldown, 1.0f, true, false, TimeUpGroupExplosion);
        _timer_group_explosion_ignore_sfx = EventTimer.CreateTimer(group_explosion_cooldown, 1.0f, true, false);

        _rng_sfx_1 = new BallBagRandom(1, 4, 1);
        _rng_sfx_2 = new BallBagRandom(1, 7, 1);
        _rng_sfx_3 = new BallBagRandom(1, 4, 1);

        // The target is chosen by color count; with 3 colors it is bonus_gauge_targets[2].
        _bonus_gauge_target = bonus_gauge_targets[TextureLoader.Instance.nb_colors - 1];

        _score_counter = new SmoothIncrement(1.5f, 0.05f);

        UpdateScoreLabel();
    }

    public void Update()
    {
        for (int i = 0; i < _score_popups.Count; ++i)
        {
            _score_popups[i].First -= Time.deltaTime;

            if (_score_popups[i].First <= 0.0f)
            {
                _score_popups[i].Second.gameObject.GetComponent<PoolGameObject>().Dispose();
                _score_popups.Remove(_score_popups[i]);
                break;
            }
        }

        // Progress decays only when no chain is running and no score has come in for
        // bonus_gauge_progress_timeout seconds. Each frame multiplies it by 1 - decay × deltaTime;
        // e.g. decay 0.5 at 60 fps keeps about 99.2% per frame.
        if (!_timer_chain.IsActive)
        {
            _time_since_last_bonus_gauge_refresh += Time.deltaTime;
            if (_time_since_last_bonus_gauge_refresh > bonus_gauge_progress_timeout)
            {
                _bonus_gauge_progress *= 1.0f - bonus_gauge_progress_decay * Time.deltaTime;
            }
        }

        // The target shrinks the same way every frame, whether or not a chain runs.
        _bonus_gauge_target *= 1.0f - bonus_gauge_target_decay * Time.deltaTime;

        text_total_score.text = _score_counter.CurrentValue.ToString("N0");
    }

    public void PushExplosion(float p_unstable_duration, Vector2 p_position)
    {
        _timer_group_explosion.Start();
        // Each explosion restarts both timers. The group ends group_explosion_cooldown after the
        // last explosion, and the chain ends after the instability time plus bonus_chain_cooldown.
        _timer_chain.Start(p_unstable_duration + bonus_chain_cooldown);

        _cumulated_explosions++;
        _cumulated_explosions_through_chain++;

        _last_explosion_position = p_position;
    }

    public void PushFlatScore(int p_points, Vector3 p_position, bool p_sfx = true)
    {
        // Flat points are scaled by the level factor and added at once, bypassing the chain;
        // PlaySFX(0) plays the coin and a level-1 sound but no explosion sound.
        p_points = (int)(p_points * LevelLoad.Instance.CurrentLevel.GetScoreFactor());

        IncreaseScore(p_points);
        CreatePopup("+" + p_points, p_position);
        if (p_sfx)
            PlaySFX(0);

        UpdateScoreLabel();
    }

    public void IgnoreNextExplosionSFX()
    {
        // Starting this timer mutes the sound of any group that ends before it does.
        _timer_group_explosion_ignore_sfx.Start();
    }

    private void CompleteBonusGauge()
    {
        _bonus_gauge_target = bonus_gauge_targets[TextureLoader.Instance.nb_colors - 1];
        _bonus_gauge_progress = 0;
        BonusHandler.Instance.SpawnBonusPickup();
    }

    private void PushChain()
    {
        _timer_chain.Start();
        _cumulated_chain++;
    }

    private int GetScore(int p_group, int p_chain)
    {
        int baseScore = p_group * base_value_per_ball;
        // Example: 5 balls at 10 each, threshold 3, 5 per extra, max 4 extras. Base is 50, bonus
        // min(4, 3) × 5 = 15, and chain 2 at multiplier 1.5 (max 5) gives 3, so 195 before the
        // level factor. A group at or below the threshold gets no bonus.
        int bonusScore = p_group <= base_value_bonus_threshold ? 0 : Mathf.Min(max_bonus_per_extra_ball, (p_group + 1 - base_value_bonus_threshold)) * base_value_bonus_per_extra_ball;
        float chainScore = Mathf.Min(max_chains, p_chain) * chain_multiplier;

        return (int)((baseScore + bonusScore) * chainScore * LevelLoad.Instance.CurrentLevel.GetScoreFactor());
    }

    public void TimeUpChain()
    {
        // Checked before this chain's score is added, so it fires for the first chain of level 0
        // in normal mode.
        if (Memory.Instance.GameMode == Memory.GAME_MODE.NORMAL && Memory.Instance.CurrentLevelId == 0 && TotalScore == 0)
            Tutorial.Instance.PushEvent(Tutorial.TUTORIAL_EVENT.FIRST_CLICK);
        if (_cumulated_chain >= 2)
            AchievementHandler.Instance.PushEvent("Combo_1", 100);
        if (_cumulated_chain >= 5)
            AchievementHandler.Instance.PushEvent("Combo_2", 100);
        if (_cumulated_chain >= 8)
            AchievementHandler.Instance.PushEvent("Combo_3", 100);

        if (_cumulated_explosions_through_chain >= 10)
            AchievementHandler.Instance.PushEvent("Destroy_1", 100);
        if (_cumulated_explosions_through_chain >= 20)
            AchievementHandler.Instance.PushEvent("Destroy_2", 100);
        if (_cumulated_explosions_through_chain > 30)
            AchievementHandler.Instance.PushEvent("Destroy_3", 100);

        _cumulated_chain = 0;
        _cumulated_explosions_through_chain = 0;

        // Pending chain score reaches TotalScore and the gauge only here.
        IncreaseScore(_cumulated_score);
        _cumulated_score = 0;

        UpdateScoreLabel();
    }

    private void UpdateScoreLabel()
    {
        _score_counter.Target = TotalScore;
    }

    private void IncreaseScore(int p_increase)
    {
        TotalScore += p_increase;
        _bonus_gauge_progress += p_increase;
        _time_since_last_bonus_gauge_refresh = 0;

        // Reaching the target resets progress to zero, so any surplus past the target is not
        // carried over.
        if (_bonus_gauge_progress >= _bonus_gauge_target)
        {
            CompleteBonusGauge();
        }
    }

    private void TimeUpGroupExplosion()
    {
        if (_cumulated_explosions > 0)
        {
            // The chain step is counted before scoring, so a chain's first group scores with chain
            // 1. The popup shows the chain's running total, not only this group.
            PushChain();
            _cumulated_score += GetScore(_cumulated_explosions, _cumulated_chain);
            CreatePopup("+" + _cumulated_score, _last_explosion_position);
        }

        if (_timer_group_explosion_ignore_sfx.HasEnded)
            PlaySFX(_cumulated_chain);

        _cumulated_explosions = 0;
    }

    private void PlaySFX(int p_chain)
    {
        // The explosion sound number is clamped to 1..5, so chain 7 plays sfx_ingame_explose5;
        // chain 0 plays none.
        if (p_chain > 0)
            SoundManager.Instance.PlaySound("sfx_ingame_explose" + Mathf.Clamp(p_chain, 1, 5));

        Invoke("PlayCoinSFX", 0.225f);

        // The sound tier follows the chain: 0–1 uses level1, 2–3 uses level2, and 4 or more uses
        // level3. The second argument is 0.5 instead of 1.0 while TIME_STOP is held.
        if (p_chain < 2)
            SoundManager.Instance.PlaySound("sfx_ingame_bb" + _rng_sfx_1.PickValue() + "_level1", BonusHandler.Instance.HasBonus(BonusHandler.BONUS_TYPE.TIME_STOP) ? 0.5f : 1.0f);
        else if (p_chain < 4)
            SoundManager.Instance.PlaySound("sfx_ingame_bb" + _rng_sfx_2.PickValue() + "_level2", BonusHandler.Instance.HasBonus(BonusHandler.BONUS_TYPE.TIME_STOP) ? 0.5f : 1.0f);
        else
            SoundManager.Instance.PlaySound("sfx_ingame_bb" + _rng_sfx_3.PickValue() + "_level3", BonusHandler.Instance.HasBonus(BonusHandler.BONUS_TYPE.TIME_STOP) ? 0.5f : 1.0f);
    }

    private void CreatePopup(string p_text, Vector3 p_position)
    {
        var new_popup = new Tuple<float, TextMesh>(popup_time_to_live, Pool.Instance.GetInstance("ScorePopup").GetComponent<TextMesh>());
        // The popup starts one unit right of the position and five units along -forward, sized by
        // its current renderer bounds, then is moved clear of existing popups.
        new_popup.Second.transform.position = FindPopupPosition(new Bounds(p_position + Vector3.right - Vector3.forward * 5.0f, new_popup.Second.GetComponent<Renderer>().bounds.size));
        new_popup.Second.text = p_text;
        _score_popups.Add(new_popup);
    }

    private void PlayCoinSFX()
    {
        SoundManager.Instance.PlaySoundPositional("sfx_ingame_points", SoundManager.Instance.right_speaker);
    }

    private Vector3 FindPopupPosition(Bounds p_bounds)
    {
        bool redo = true;
        int iter = 20;

        // Runs at most 20 passes, repeating until no popup overlaps. Every overlap in a pass lifts
        // the box 0.25 units, so two overlaps in one pass move it 0.5.
        while (redo && iter > 0)
        {
            --iter;
            redo = false;
            for (int i = 0; i < _score_popups.Count; ++i)
            {
                if (_score_popups[i].Second.GetComponent<Renderer>().bounds.Intersects(p_bounds))
                {
                    p_bounds.center += Vector3.up * 0.25f;
                    redo = true;
                }
            }
        }

        return p_bounds.center;
    }
}
