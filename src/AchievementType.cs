/// <summary>
/// The value is the Steam achievement number (NEW_ACHIEVEMENT_1_n), so append only and stay
/// below 28, the size of AchievementsManager's array.
/// </summary>
public enum AchievementType
{
    Collected_3,
    Collected_20,
    Collected_All,
    OpenSea,
    GolfBall,
    Flamingo,
    FallingStar,
    Bee,
    Ducklings,
    Magnetic,
    OnFire,
    WateryHelp,
    Fireworks,
    BottleBroke,
    HotTub,
    NinjaSpotted,
    GhostDetected,
    Funicular,
    IcePool,
    HockeyGoal,
    Campfire,
    IceDuck
}
