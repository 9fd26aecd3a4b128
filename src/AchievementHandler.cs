/// <summary>
/// Reports the game's achievement events to the plug-in's game services. Progress is a percentage:
/// 100 or more unlocks the achievement.
/// </summary>
public class AchievementHandler
{
    static AchievementHandler _instance = null;
    public static AchievementHandler Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AchievementHandler();
            return _instance;
        }
    }

    public void PushEvent(string p_id, int p_progress)
    {
        if (p_progress >= 100)
            AndroidPlugin.GameServices.Achievements.unlock(p_id);
    }
}
