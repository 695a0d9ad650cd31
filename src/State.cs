/// <summary>
/// Condition of an NPC (NPCID.state). normal must stay 0: brains test (int)state == 0.
/// </summary>
public enum State
{
    normal = 0,
    jump,
    stun,
    dead,
    waiting
}
