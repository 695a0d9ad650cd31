using UnityEngine;

/// <summary>
/// A flashback a save point can start: once any of GlobalSwitches is on and cutscene CutsceneID
/// is not completed, resting loads FlashbackScene in FlashbackWorld (empty means the current one).
/// </summary>
public class FlashbackCutsceneStarter : MonoBehaviour
{
    public int CutsceneID;
    public string FlashbackScene;
    public string FlashbackWorld;
    public string[] GlobalSwitches;
}
