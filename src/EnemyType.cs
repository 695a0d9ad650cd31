/// <summary>
/// Lore entry for an enemy that counts as encountered once unlocked or defeated at least once; kill
/// and killed-by tallies come from save data by entryName, and a missing key reads as 0.
/// </summary>
public class EnemyType : LoreItem
{
    public override bool Encountered() {
        return base.Encountered() || (DefeatedCount() > 0);
    }
    
    public int DefeatedCount() {
        int defeatedTotal = 0;
        SaveData.KillCounts.TryGetValue(entryName, out defeatedTotal);
        
        return defeatedTotal;
    }

    public int BeatenByCount() {
        int beatenByTotal = 0;
        SaveData.KilledByEnemyCounts.TryGetValue(entryName, out beatenByTotal);

        return beatenByTotal;
    }
}
