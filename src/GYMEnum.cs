	
/// <summary>
/// Enumerations for gym exercise type, game state and difficulty, where state and grade use -1 for
/// None.
/// </summary>
public enum GYMType
{
    None   = 0,
    Jump   = 1,
    Ballance = 2,
    Rotate = 3
}
public enum GYMGameState
{
    None = -1,   
    Start = 0,    
    Stop  = 1,
    Over = 2,
}

public enum GYMGrade
{
    None = -1,
    Easy      = 0,
    Normal    = 1,
    Hard      = 2,

}
