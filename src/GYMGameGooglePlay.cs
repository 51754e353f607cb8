/// <summary>
/// Holds the string identifiers for achievements, one leaderboard and the package name as
/// compile-time constants, so callers refer to them by field rather than by literal. Achievement
/// series come in tiers suffixed i, ii and iii, plus single entries without a tier. GPGSCS repeats
/// GPGS field for field with identical values, so both classes resolve to the same strings, and
/// editing an id in only one class makes them disagree. Because these are const, referencing
/// assemblies embed the values at build time and must be rebuilt after a change.
/// </summary>
public static class GPGS
{
    /// <summary>
    /// Constants are not grouped by series: tiers of the same achievement, such as hair_master i to
    /// iii, are scattered through the list.
    /// </summary>
    public const string achievement_choreographystar_iii = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_III";
    public const string achievement_fashionista_iii = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_III";
    public const string achievement_makeovermagician_iii = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_III";
    public const string achievement_hair_master_ii = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_II";
    /// <summary>
    /// The package name sits among the ids and is the one constant here that is neither an
    /// achievement nor a leaderboard id.
    /// </summary>
    public const string package_name = "com.example.cheerleaders";
    public const string achievement_hair_master_iii = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_III";
    public const string achievement_risingstar = "YOUR_ACHIEVEMENT_ID_RISINGSTAR";
    public const string achievement_hair_master_i = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_I";
    public const string achievement_fitnessfreak_ii = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_II";
    public const string achievement_choreographystar_ii = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_II";
    public const string achievement_fashionista_ii = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_II";
    public const string achievement_shooting_star = "YOUR_ACHIEVEMENT_ID_SHOOTING_STAR";
    public const string achievement_fitnessfreak_i = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_I";
    public const string achievement_fitnessfreak_iii = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_III";
    public const string achievement_choreographystar_i = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_I";
    public const string achievement_fashionista_i = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_I";
    public const string achievement_super_star = "YOUR_ACHIEVEMENT_ID_SUPER_STAR";
    public const string achievement_makeovermagician_i = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_I";
    public const string achievement_makeovermagician_ii = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_II";
    /// <summary>
    /// This is the only leaderboard id; every other id constant in the class names an achievement.
    /// </summary>
    public const string leaderboard_cheerleading_star = "YOUR_LEADERBOARD_ID_CHEERLEADING_STAR";
}

/// <summary>
/// Holds all twenty constants of GPGS, in the same order and with the same values.
/// </summary>
public static class GPGSCS
{
    public const string achievement_choreographystar_iii = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_III";
    public const string achievement_fashionista_iii = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_III";
    public const string achievement_makeovermagician_iii = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_III";
    public const string achievement_hair_master_ii = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_II";
    public const string package_name = "com.example.cheerleaders";
    public const string achievement_hair_master_iii = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_III";
    public const string achievement_risingstar = "YOUR_ACHIEVEMENT_ID_RISINGSTAR";
    public const string achievement_hair_master_i = "YOUR_ACHIEVEMENT_ID_HAIR_MASTER_I";
    public const string achievement_fitnessfreak_ii = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_II";
    public const string achievement_choreographystar_ii = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_II";
    public const string achievement_fashionista_ii = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_II";
    public const string achievement_shooting_star = "YOUR_ACHIEVEMENT_ID_SHOOTING_STAR";
    public const string achievement_fitnessfreak_i = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_I";
    public const string achievement_fitnessfreak_iii = "YOUR_ACHIEVEMENT_ID_FITNESSFREAK_III";
    public const string achievement_choreographystar_i = "YOUR_ACHIEVEMENT_ID_CHOREOGRAPHYSTAR_I";
    public const string achievement_fashionista_i = "YOUR_ACHIEVEMENT_ID_FASHIONISTA_I";
    public const string achievement_super_star = "YOUR_ACHIEVEMENT_ID_SUPER_STAR";
    public const string achievement_makeovermagician_i = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_I";
    public const string achievement_makeovermagician_ii = "YOUR_ACHIEVEMENT_ID_MAKEOVERMAGICIAN_II";
    public const string leaderboard_cheerleading_star = "YOUR_LEADERBOARD_ID_CHEERLEADING_STAR";
}
