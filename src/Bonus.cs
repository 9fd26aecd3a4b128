/*
 * Base for timed bonuses: the constructor builds a timer with EndEffect as its tick handler,
 * StartEffect starts that timer and registers the bonus with BonusHandler, and EndEffect
 * unregisters it.
 */
using UnityEngine;

public abstract class Bonus 
{
	public Bonus(float p_duration, BonusHandler.BONUS_TYPE p_type, bool p_allow_fire) 
	{
		DurationTimer = EventTimer.CreateTimer(p_duration, 0.0f, false, false, new EventTimer.TickHandler(EndEffect));
		Type = p_type;
		AllowFire = p_allow_fire;
	}
	
	public BonusHandler.BONUS_TYPE Type{get;protected set;}
	public bool AllowFire{get;protected set;}
	public EventTimer DurationTimer {get;private set;}
	
	public virtual void StartEffect() 
	{
		DurationTimer.Start();
		BonusHandler.Instance.AddBonus(this);
	}

	protected virtual void EndEffect()
	{
		BonusHandler.Instance.RemoveBonus(this);
	}
	
}
