/*
 * A pooled colored ball that travels a Spline and reacts to its neighbors in the spline's linked
 * list. Each FixedUpdate recomputes Power from insert pushes, magnet pull or pushes from
 * neighbors, and Move walks the rigidbody along sampled spline points by that Power while keeping
 * a minimum gap. Echo walks a chain of neighbors with a delegate. CheckCombo uses it to count a
 * same-color run, pull elements back, make neighbors unstable and start explosions. Ended timers
 * drive the rest, and Initialize must run before FixedUpdate because it creates those timers.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using System.Collections.Generic;

public class SplineElement : PoolGameObject, ColoredElement
{
    // Main behaviour of a colored element: it moves along a spline, reacts to the neighboring elements
    // and follows the merge rules (see CheckCombo and the Echo delegates)

    #region Constants
    const float _magnet_duration = 0.135f; // seconds
    /// <summary>
    /// Backward speed multiplier used while the magnet timer runs, further scaled by the spline's
    /// magnet factor at this element's position.
    /// </summary>
    const float _backwards_movement_strength = 9.0f;
    const float _rotation_speed = 1.8f; // rotations being not perpendicular to the axis of elements
    /// <summary>
    /// Seconds an explosion lasts before Pop, before TimeRatio scaling. It is also the unstable
    /// time a magnet pass must exceed before it can trigger a merge, and the base added to every
    /// unstable and magnet duration.
    /// </summary>
    const float _explosion_time = 0.3f;
    /// <summary>
    /// An insert push lasts 0.1 s at 3.5 units of Power, of either sign, scaled by TimeRatio.
    /// </summary>
    const float _insert_time = 0.1f;
    const float _insert_strength = 3.5f;
    #endregion

    /// <summary>
    /// Tells a delegate which neighbors to inspect. As its return value, it says which neighbors
    /// the chain continues to.
    /// </summary>
    public enum ECHO
    {
        NONE,
        BOTH,
        FRONT,
        BACK,
    }

    #region Serialized parameters
    public float base_speed_meters_per_second;
    public AnimationCurve death_scaling;
    public ParticleSystem unstable_system;
    public ParticleSystem target_system;
    #endregion

    #region Private variables
    /// <summary>
    /// Index into TextureLoader's textures_colors for the sprite tint, and into its colors for the
    /// pop effect.
    /// </summary>
    int _color_type;
    /// <summary>
    /// Spline parameter that Move walks toward. It steps by ElementGoalStep in the direction of
    /// Power and stays within 0 to 1.
    /// </summary>
    float _target_spline_position;
    bool _slow_mode;
    /// <summary>
    /// Set by Mark and cleared at the end of every FixedUpdate, so target_system keeps playing only
    /// while Mark is called on each fixed step.
    /// </summary>
    bool _marked;

    EventTimer _magnet_timer;
    EventTimer _unstable_timer;
    EventTimer _explode_timer;
    EventTimer _insert_push_backwards_timer;
    EventTimer _insert_push_forward_timer;

    GameObject _renderer_gameobject;
    GameObject _rotating_renderer_gameobject;

    Vector3 _rotation_vector;
    #endregion

    #region Properties
    /// <summary>
    /// Positive values move toward spline position 1, negative values toward 0.
    /// </summary>
    public float Power { get; private set; } // See UpdatePushPower for details
    /// <summary>
    /// Both neighbors come from Node, so SetSpline must have run first. Each neighbor is null at
    /// its end of the list.
    /// </summary>
    public SplineElement FrontElement
    {
        get
        {
            if (Node.Next == null)
                return null;

            return Node.Next.Value;
        }
    }
    public SplineElement BackElement
    {
        get
        {
            if (Node.Previous == null)
                return null;

            return Node.Previous.Value;
        }
    }
    public bool HasReachedEnd { get; private set; }
    public Spline Spline { get; private set; }
    public LinkedListNode<SplineElement> Node { get; private set; }
    public float SplinePosition { get; private set; }

    public bool MagnetBackwards { get { return !_magnet_timer.HasEnded; } }
    public bool MagnetPropagate { get; set; }

    public bool IsExploding { get { return _explode_timer.IsActive; } }
    #endregion

    #region API
    public override void Awake()
    {
        base.Awake();

        // Both child objects must exist, or Find returns null and this line throws.
        _renderer_gameobject = transform.Find("Ball").gameObject;
        _rotating_renderer_gameobject = transform.Find("Eyes").gameObject;
        // Captured once. With a fixedDeltaTime of 0.02 this is 2 degrees about z per fixed step,
        // multiplied by Power in FixedUpdate, so a negative Power spins the eyes the other way.
        _rotation_vector = Vector3.forward * 100.0f * Time.fixedDeltaTime;
    }

    public virtual void FixedUpdate() // to force a consistency between computers
    {
        // Update the position of the element
        UpdatePushPower();

        // While exploding, both visuals are scaled by death_scaling sampled at the explosion's
        // completion, and the eyes stop spinning.
        if (_explode_timer.IsActive)
        {
            _renderer_gameobject.transform.localScale = Vector3.one * death_scaling.Evaluate(_explode_timer.Completion);
            _rotating_renderer_gameobject.transform.localScale = Vector3.one * death_scaling.Evaluate(_explode_timer.Completion);
        }
        else
            _rotating_renderer_gameobject.transform.Rotate(_rotation_vector * Power);
        
        if (_marked)
        {
            if(!target_system.isPlaying)
                target_system.Play();
        }
        else
            if(target_system.isPlaying)
                target_system.Stop();

        _marked = false;
    }

    public void Mark()
    {
        _marked = true;
    }

    /// <summary>
    /// Chooses Power by priority: a running backward insert push, then a forward one, then the
    /// magnet pull, and otherwise pushes passed on from neighbors. A non-negative result is raised
    /// to the spline's minimum speed. Everything is then divided by the time-stop factor while time
    /// is slowed.
    /// </summary>
    void UpdatePushPower()
    {
        Power = 0.0f;

        // An element just after an insert backwards moves temporarily backwards
        if (_insert_push_backwards_timer.HasEnded == false)
            Power = -_insert_strength * BonusHandler.Instance.TimeRatio;
        // An element just after an insert forwards moves temporarily forwards
        else if (_insert_push_forward_timer.HasEnded == false)
            Power = _insert_strength * BonusHandler.Instance.TimeRatio;
        // If the element has been ordered to move backwards by a merge in big proportions
        else if (MagnetBackwards == true)
        {
            // The magnet pull is scaled by the spline's factor at this position, not by TimeRatio.
            Power = -_backwards_movement_strength * Spline.GetMagnetSpeedFactorForPlace(SplinePosition);

            // Each time a "magnet backwards" moves through an unstable element, it creates a merge!
            if (_unstable_timer.IsActive && _unstable_timer.TimeElapsed > _explosion_time * BonusHandler.Instance.TimeRatio)
            {
                // A merge needs the unstable timer active for more than 0.3 s times TimeRatio and
                // the back neighbor closer than element_push_distance. CheckCombo then runs from
                // this element.
                if (BackElement != null)
                {
                    if (Vector2.Distance(rigidbody2D.position, BackElement.rigidbody2D.position) < Spline.element_push_distance)
                    {
                        CheckCombo();
                    }
                }
            }
        }
        else
        {
            // If there is an element in front moving backwards
            // Take the power of the element in front of it, and add to his, but exclusively for this Update frame
            if (FrontElement != null)
            {
                // Magnet propagation flows backward through the list. This element inherits it
                // only when the front element is magneted or propagating and the push factor is
                // positive.
                float push_factor = Spline.GetPushStrength(this, FrontElement);
                // Only a front neighbor moving back faster than 0.05 passes its Power on. With -9,
                // TimeRatio 1 and a push factor of 0.5, this element gets -4.5.
                Power += (FrontElement.Power < -0.05f ? FrontElement.Power * BonusHandler.Instance.TimeRatio : 0) * push_factor;
                
                // If the element in front is a magneted one, this element can also be magneted
                MagnetPropagate = (FrontElement.MagnetBackwards || FrontElement.MagnetPropagate) && push_factor > 0;
            }
            else
                MagnetPropagate = false; // No element in front
            
            // If there is an element just behind, and no magnet, we get its power, it pushes
            if(MagnetPropagate == false)
            {
                // Without propagation, a back neighbor moving forward faster than 0.05 pushes this
                // one forward by its Power times the push strength.
                if(BackElement != null)
                    Power += (BackElement.Power > 0.05f ? BackElement.Power : 0) * Spline.GetPushStrength(this, BackElement);
            }
        }

        // The floor applies only when Power is not negative. An idle element with minimum speed
        // 0.5 and base speed 2 moves at 1, while backward motion keeps its value.
        if (Power >= 0)
            Power = Mathf.Max(Power, Spline.GetMinimumSpeedForPlace(SplinePosition) * base_speed_meters_per_second);

        // And hack around so that it slows down elements during a "Time bonus"
        if (BonusHandler.Instance.IsTimeSlowed)
            Power /= BonusTimeStop.time_stop_factor;
    }

    public void Move() // Move along the spline once per fixed frame
    {
        // Move first limits the step to the gap to the neighbor in the direction of travel, less
        // element_minimum_distance. It then walks the rigidbody point by point along the spline.
        float distance_movable = 0.0f;
        float distance_moved;
        float distance_remaining;

        // Is there an element in front - see what distance we can compute
        if (Power > 0)
            distance_remaining = FrontElement != null ? Vector2.Distance(rigidbody2D.position, FrontElement.rigidbody2D.position) - Spline.element_minimum_distance : float.MaxValue;
        else
            distance_remaining = BackElement != null ? Vector2.Distance(rigidbody2D.position, BackElement.rigidbody2D.position) - Spline.element_minimum_distance : float.MaxValue;

        // Power 3 with a 0.02 fixed step gives 0.06 units. A gap already below the minimum makes
        // this negative, so the loop does not run and the element stays put.
        float movement = Mathf.Min(distance_remaining, Mathf.Abs(Power * Time.fixedDeltaTime));

        Vector2 current_point = rigidbody2D.position;
        // Each pass moves toward the current target point. On reaching it, SplinePosition takes
        // the target's value and the target steps on, so one call can pass several points.
        while(distance_movable < movement)
        {
            Vector2 target_point = Spline.CurrentRageSpline.GetPosition(_target_spline_position);

            distance_moved = Mathf.Min(movement - distance_movable, Vector2.Distance(current_point, target_point));
            current_point = Vector2.MoveTowards(current_point, target_point, distance_moved);
            distance_movable += distance_moved;

            if(target_point == current_point) // we reached a point
            {
                SplinePosition = _target_spline_position;

                // If the element reached the 1.0 pt, it's the gameover
                if (Mathf.Approximately(SplinePosition, 1.0f))
                {
                    HasReachedEnd = true;
                    break;
                }
                    
                // If the element reached the other end and it's low power - stop (means lower than 0)
                if (Mathf.Approximately(SplinePosition, 0.0f) && Power <= 0)
                    break;

                // Clamp01 pins the target at the ends. This is why the two breaks above are
                // needed: a target equal to the current point adds no distance, and the loop would
                // never finish.
                _target_spline_position = Mathf.Clamp01(_target_spline_position + (Power > 0 ? 1 : -1) * Spline.ElementGoalStep);
            }
        }
        rigidbody2D.position = current_point; // Move the element at the remaining distance!
    }

    /// <summary>
    /// Resetting the target to the given position makes the next Move head first to that spline
    /// point.
    /// </summary>
    public void SetSpline(Spline p_spline, LinkedListNode<SplineElement> p_node, float p_position)
    {
        Spline = p_spline;
        Node = p_node;
        SplinePosition = p_position;
        _target_spline_position = SplinePosition;
    }

    /// <summary>
    /// Through EchoDelegateInsert, pushes the in-range chain in front forward and the in-range
    /// chain behind backward. This element itself gets no push.
    /// </summary>
    public void AccomodateWithinNeighboringElements()
    {
        int echo_value = 0;
        if (FrontElement != null)
            Echo(ECHO.FRONT, EchoDelegateInsert, ref echo_value);
        
        if (BackElement != null)
            Echo(ECHO.BACK, EchoDelegateInsert, ref echo_value);
    }


    public void SetMagnetStrength(int p_strength) // Given the power of the explosion, set a bit of backwards
    {
        _magnet_timer.Start(GetUnstableDurationFromExplosionPower(p_strength));
    }
    
    /// <summary>
    /// Only -1 selects the backward timer. Every other value starts the forward one.
    /// </summary>
    public void SetInsertPushStrength(int p_strength) // Given the side of the insert, push a bit backwards or forwards
    {
        if (p_strength == -1)
            _insert_push_backwards_timer.Start();
        else
            _insert_push_forward_timer.Start();
    }

    /// <summary>
    /// When this timer ends, CheckComboDelegate runs, as subscribed in Initialize.
    /// </summary>
    public void SetUnstableStrength(int p_strength) // Nice yodel, to make it explode yeaah!!
    {
        if (unstable_system.gameObject.activeSelf == false)
            unstable_system.gameObject.SetActive(true);

        _unstable_timer.Start(GetUnstableDurationFromExplosionPower(p_strength));
    }

    /// <summary>
    /// Check the presence of 3 identical colors next to each other
    /// </summary>
    /// <returns></returns>
    public bool CheckCombo()
    {
        // Starts at 1 for this element. The count echo adds each same-color, in-range neighbor in
        // both directions, so a run with two in front and one behind gives 4.
        int echo_value = 1;
        
        Echo(ECHO.BOTH, EchoDelegateCountColor, ref echo_value);

        // A run of 3 or more merges. The chain in front is pulled back with the run length as
        // strength; with no element in front, the chain behind and this element are pulled
        // instead. Then the run explodes.
        if (echo_value >= 3)
        {
            if (FrontElement != null)
                Echo(ECHO.FRONT, EchoDelegateMagnet, ref echo_value);
            else
            {
                Echo(ECHO.BACK, EchoDelegateMagnet, ref echo_value);

                // Small hack: at the end of the spline we need to set the magnet on this element too (or it will be ignored)
                SetMagnetStrength(echo_value);
            }

            // The magnet and explode delegates leave echo_value unchanged, so the explosion passes
            // on the same run length as unstable strength.
            Echo(ECHO.BOTH, EchoDelegateExplode, ref echo_value);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs when the unstable timer ends: a last combo check, then the unstable particles are
    /// hidden.
    /// </summary>
    public void CheckComboDelegate()
    {
        CheckCombo();
        if(unstable_system.gameObject.activeSelf == true)
            unstable_system.gameObject.SetActive(false);
    }

    #region Bonus
    /// <summary>
    /// Explodes at strength 1, pulls the in-range chains on both sides back with p_strength, and
    /// makes each in-range direct neighbor unstable at p_strength + 1.
    /// </summary>
    public void ExplodeAndSetUnstableAround(int p_strength) // Pop + makes elements around unstable
    {
        StartExplosion(1);

        int echo_value = p_strength;
        Echo(ECHO.FRONT, EchoDelegateMagnet, ref echo_value);
        echo_value = p_strength;
        Echo(ECHO.BACK, EchoDelegateMagnet, ref echo_value);

        if (BackElement != null && CheckElement(this, BackElement, true, false))
            BackElement.SetUnstableStrength(p_strength + 1);

        if (FrontElement != null && CheckElement(this, FrontElement, true, false))
            FrontElement.SetUnstableStrength(p_strength + 1);
    }
    #endregion
    #endregion


    #region Pooling API
    public override void Initialize() // Called whenever we take the element from the pool
    {
        base.Initialize();

        MagnetPropagate = false;
        HasReachedEnd = false;
        _target_spline_position = 0.0f;

        // The timers are created on the first take from the pool and reused on every later one.
        if (_magnet_timer == null)
            _magnet_timer = EventTimer.CreateTimer(_magnet_duration, 1.0f);

        if (_unstable_timer == null)
            _unstable_timer = EventTimer.CreateTimer(_magnet_duration, 1.0f);

        if (_explode_timer == null)
            _explode_timer = EventTimer.CreateTimer(_explosion_time, 0.0f);

        if (_insert_push_backwards_timer == null)
            _insert_push_backwards_timer = EventTimer.CreateTimer(_insert_time, 1.0f);

        if (_insert_push_forward_timer == null)
            _insert_push_forward_timer = EventTimer.CreateTimer(_insert_time, 1.0f);

        // Each Initialize subscribes and each Dispose unsubscribes, so these calls stay paired
        // across pool cycles.
        _unstable_timer.SubscribeEnd(CheckComboDelegate);
        _explode_timer.SubscribeEnd(Pop);
        _magnet_timer.Stop(1.0f);
        _unstable_timer.Stop(1.0f);
        _explode_timer.Stop(0.0f);
        Power = 0.0f;

        _renderer_gameobject.transform.eulerAngles = new Vector3(0, 180, 0);
        _renderer_gameobject.transform.localScale = Vector3.one;
        _rotating_renderer_gameobject.transform.localScale = Vector3.one;

        // StartExplosion disables the collider, so it is turned back on here for reuse.
        GetComponent<Collider2D>().enabled = true;
        unstable_system.gameObject.SetActive(false);
    }

    public override void Dispose() // Called whenever we give back the element 
    {
        base.Dispose();

        if (_unstable_timer != null)
            _unstable_timer.UnsubscribeEnd(CheckComboDelegate);

        if (_explode_timer != null)
            _explode_timer.UnsubscribeEnd(Pop);

        if(Spline != null)
            Spline.SplineElements.Remove(this);
    }
    #endregion

    #region Color Management
    public int GetColor() { return _color_type; }

    public void SetColor(int p_color)
    {
        _color_type = p_color;
        _renderer_gameobject.GetComponent<SpriteRenderer>().color = TextureLoader.Instance.textures_colors[_color_type];
    }
    #endregion

    #region Rules implementation
    // Where the magic happens!!
    void Pop()
    {
        // Pop runs when the explosion timer ends. It spawns a pooled effect tinted with this
        // element's color, one unit along -z, reports to LevelLoad, then returns this element to
        // the pool.
        PoolGameObject effect = Pool.Instance.GetInstance("FX_Explosion");
        effect.GetComponent<ParticleSystem>().startColor = TextureLoader.Instance.colors[_color_type];
        effect.transform.position = transform.position - Vector3.forward; // Offset so that it's in front

        LevelLoad.Instance.PushPop();

        Dispose();
    }

    void StartExplosion(int p_strength)
    {
        // The guard makes a second call during the same explosion do nothing, so an element
        // reached twice by an echo is not scored or restarted twice.
        if (_explode_timer.IsActive == false)
        {
            GetComponent<Collider2D>().enabled = false;
            Score.Instance.PushExplosion(GetUnstableDurationFromExplosionPower(p_strength), transform.position);
            _explode_timer.Start(BonusHandler.Instance.TimeRatio * _explosion_time);
        }
    }

    float GetUnstableDurationFromExplosionPower(int p_strength)
    {
        // Strength 3 at TimeRatio 1 gives 0.135 × 3 + 0.3 = 0.705 seconds.
        return (_magnet_duration * p_strength + _explosion_time) * BonusHandler.Instance.TimeRatio;
    }
    #endregion

    #region Echoes and Delegates (Code logic and quirks) 
    /// <summary>
    /// Both delegate types return the direction in which the chain continues from the element they
    /// were given.
    /// </summary>
    public delegate ECHO EchoDelegate(SplineElement p_element, ECHO p_echo, ref int p_value);
    public delegate ECHO EchoDelegateDoubleRef(SplineElement p_element, ECHO p_echo, ref int p_value_1, ref int p_value_2);

    /// <summary>
    /// Generic code to execute an action through a series of colored elements
    /// </summary>
    /// <param name="p_echo"></param>
    /// <param name="p_delegate"></param>
    /// <param name="p_value"></param>
    public void Echo(ECHO p_echo, EchoDelegate p_delegate, ref int p_value)
    {
        // A delegate returns a direction only after CheckElement has found that neighbor, so the
        // dereferences below have a target. For BOTH, the front chain finishes before the back
        // chain starts, and every call shares the same ref value.
        switch (p_delegate(this, p_echo, ref p_value))
        { 
            case ECHO.FRONT:
                FrontElement.Echo(ECHO.FRONT, p_delegate, ref p_value);
                break;
            case ECHO.BACK:
                BackElement.Echo(ECHO.BACK, p_delegate, ref p_value);
                break;
            case ECHO.BOTH:
                FrontElement.Echo(ECHO.FRONT, p_delegate, ref p_value);
                BackElement.Echo(ECHO.BACK, p_delegate, ref p_value);
                break;
            case ECHO.NONE:
                break;
        }
    }

    /// <summary>
    /// Generic code to execute an action through a series of colored elements
    /// </summary>
    /// <param name="p_echo"></param>
    /// <param name="p_delegate"></param>
    /// <param name="p_value"></param>
    public void EchoDoubleRef(ECHO p_echo, EchoDelegateDoubleRef p_delegate, ref int p_value_1, ref int p_value_2)
    {
        switch (p_delegate(this, p_echo, ref p_value_1, ref p_value_2))
        {
            case ECHO.FRONT:
                FrontElement.EchoDoubleRef(ECHO.FRONT, p_delegate, ref p_value_1, ref p_value_2);
                break;
            case ECHO.BACK:
                BackElement.EchoDoubleRef(ECHO.BACK, p_delegate, ref p_value_1, ref p_value_2);
                break;
            case ECHO.BOTH:
                FrontElement.EchoDoubleRef(ECHO.FRONT, p_delegate, ref p_value_1, ref p_value_2);
                BackElement.EchoDoubleRef(ECHO.BACK, p_delegate, ref p_value_1, ref p_value_2);
                break;
            case ECHO.NONE:
                break;
        }
    }

    // Collection of static delegate functions
    public static ECHO EchoDelegateMagnet(SplineElement p_element, ECHO p_echo, ref int p_value)
    {
        // Pulls each in-range, non-exploding neighbor on the requested sides back with strength
        // p_value, whatever its color, and continues toward those sides.
        ECHO return_value = ECHO.NONE;

        if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.BackElement, true, false))
            {
                p_element.BackElement.SetMagnetStrength(p_value);
                return_value = ECHO.BACK;
            }
        }

        if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.FrontElement, true, false))
            {
                p_element.FrontElement.SetMagnetStrength(p_value);
                return_value = return_value == ECHO.BACK ? ECHO.BOTH : ECHO.FRONT;
            }
        }
        return return_value;
    }

    public static ECHO EchoDelegateInsert(SplineElement p_element, ECHO p_echo, ref int p_value)
    {
        ECHO return_value = ECHO.NONE;

        if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.BackElement, true, false))
            {
                // The neighbor behind is pushed backward and the one in front is pushed forward.
                p_element.BackElement.SetInsertPushStrength(-1);
                return_value = ECHO.BACK;
            }
        }

        if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.FrontElement, true, false))
            {
                p_element.FrontElement.SetInsertPushStrength(1);
                return_value = return_value == ECHO.BACK ? ECHO.BOTH : ECHO.FRONT;
            }
        }
        return return_value;
    }

    public static ECHO EchoDelegateCountColor(SplineElement p_element, ECHO p_echo, ref int p_value)
    {
        ECHO return_value = ECHO.NONE;

        if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
        {
            // Only a same-color neighbor in range counts and continues the walk.
            if (CheckElement(p_element, p_element.BackElement, true, true))
            {
                p_value++;
                return_value = ECHO.BACK;
            }
        }

        if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.FrontElement, true, true))
            {
                p_value++;
                return_value = return_value == ECHO.BACK ? ECHO.BOTH : ECHO.FRONT;
            }
        }
        return return_value;
    }

    /// <summary>
    /// In-range neighbors of the same color continue the chain. In-range neighbors of another color
    /// become unstable at p_value and stop it. This element is asked to explode in every case. With
    /// R R R B and the combo found at the middle R, all three R explode and B becomes unstable at
    /// 3.
    /// </summary>
    public static ECHO EchoDelegateExplode(SplineElement p_element, ECHO p_echo, ref int p_value)
    {
        ECHO return_value = ECHO.NONE;

        if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.BackElement, true, false))
            {
                if (CheckElement(p_element, p_element.BackElement, false, true))
                    return_value = ECHO.BACK;
                else
                    p_element.BackElement.SetUnstableStrength(p_value);
            }
        }

        if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
        {
            if (CheckElement(p_element, p_element.FrontElement, true, false))
            {
                if (CheckElement(p_element, p_element.FrontElement, false, true))
                    return_value = return_value == ECHO.BACK ? ECHO.BOTH : ECHO.FRONT;
                else
                    p_element.FrontElement.SetUnstableStrength(p_value);
            }
        }

        p_element.StartExplosion(p_value);
        return return_value;
    }

    public static ECHO EchoExplodeAndSetUnstableAround(SplineElement p_element, ECHO p_echo, ref int p_value)
    {
        ECHO return_value = ECHO.NONE;

        // p_value counts the remaining hops. Starting at 2 and going forward, three elements in
        // range are visited and each one explodes.
        if (p_value > 0)
        {
            --p_value;
            if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
            {
                if (CheckElement(p_element, p_element.BackElement, true, false))
                {
                    return_value = ECHO.BACK;
                }
            }

            if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
            {
                if (CheckElement(p_element, p_element.FrontElement, true, false))
                {
                    // When both sides pass, this later assignment leaves FRONT, so the walk
                    // continues forward only.
                    return_value = ECHO.FRONT;
                }
            }
        }

        // Each visited element explodes with BonusBomb.magnet_strength, whether or not hops
        // remain.
        p_element.ExplodeAndSetUnstableAround(BonusBomb.magnet_strength);

        return return_value;
    }

    public static ECHO EchoPaint(SplineElement p_element, ECHO p_echo, ref int p_value_1, ref int p_value_2)
    {
        ECHO return_value = ECHO.NONE;

        // p_value_2 counts the remaining hops, as in the bomb delegate, and every visited element
        // is painted with p_value_1.
        if (p_value_2 > 0)
        {
            --p_value_2;
            if (p_echo == ECHO.BACK || p_echo == ECHO.BOTH)
            {
                if (CheckElement(p_element, p_element.BackElement, true, false))
                {
                    return_value = ECHO.BACK;
                }
            }

            if (p_echo == ECHO.FRONT || p_echo == ECHO.BOTH)
            {
                if (CheckElement(p_element, p_element.FrontElement, true, false))
                {
                    return_value = ECHO.FRONT;
                }
            }
        }

        p_element.SetColor(p_value_1);

        return return_value;
    }

    // Used by all the previous EchoDelegates to limit the range and behviours
    static bool CheckElement(SplineElement p_element_1, SplineElement p_element_2, bool p_within_range, bool p_same_color)
    {
        // Only the second element's explosion state is checked, and the range test uses the first
        // element's spline.
        if (p_element_1 == null || p_element_2 == null)
            return false;

        if (p_element_2.IsExploding)
            return false;

        if (p_same_color && p_element_1.GetColor() != p_element_2.GetColor())
            return false;

        if (p_within_range && p_element_1.Spline.IsWithinEchoDistance(p_element_1, p_element_2) == false)
            return false;
        return true;
    }
    #endregion
}
