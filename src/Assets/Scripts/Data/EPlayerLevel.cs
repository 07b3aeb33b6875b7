// Player level indexes (GameDataPlayer.GetCurrentLevel() is 0-based, shown as rank index + 1)
public enum EPlayerLevel
{
    Level5 = 4,
    Level15 = 14,
    Level30 = 29,
    Level35 = 34
}
