/// <summary>
/// Something pip can chase and eat; pip calls TargetFood each step while it goes for it.
/// </summary>
public interface PipFood
{
    void TargetFood(bool pipDoneEating);
}
