/** USE CASE 
 *  - Tutorial.Instance.PushEvent(EVENT_ID);
 **/
 
using UnityEngine;

public class Tutorial {
	
	private static Tutorial _instance = null;
	public static Tutorial Instance {
		get {
			// Created on first access, after which every caller shares that one instance.
			if( _instance == null ) {
				_instance = new Tutorial();
			}
			return _instance;
		}
	}

	// Constructor
	public Tutorial() {
		
	}
	
	public static class TUTORIAL_EVENT { public const int FIRST_CLICK = 0, TUTO_LEVEL_2 = 1, TUTO_LEVEL_3 = 2; } // PushEvent ids
	/**
	 *  TUTORIAL FLOW
	 **/	
	public void PushEvent(int p_id) {
		// Ids that match no case schedule nothing.
		switch( p_id ) {
		// 0 NORMAL BALL
		case TUTORIAL_EVENT.FIRST_CLICK: 
			// Schedules the first tutorial panel at once, a cannon bonus pickup after 5 seconds
			// and the next panel after 8 seconds, all counted from this call.
			EventTimer.CreateTimer(0f, 0f, true, false, InGameUIEventHandler.Instance.BringTutorialA, true, false);
			EventTimer.CreateTimer(5f, 0f, true, false, BonusHandler.Instance.SpawnBonusPickupCannon, true, false);
			EventTimer.CreateTimer(8f, 0f, true, false, InGameUIEventHandler.Instance.BringTutorialD, true, false);
			break;
		
		// 1 BOMB BALL
		case TUTORIAL_EVENT.TUTO_LEVEL_2:
			EventTimer.CreateTimer(4f, 0f, true, false, InGameUIEventHandler.Instance.BringTutorialB, true, false);
			break;
		
		// 2 COLOR BALL
		case TUTORIAL_EVENT.TUTO_LEVEL_3:
			EventTimer.CreateTimer(4f, 0f, true, false, InGameUIEventHandler.Instance.BringTutorialC, true, false);
			break;
		}
	}
}
