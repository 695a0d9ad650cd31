/*
 * Exposes the TextManager of the most recently awoken instance through a static getter, which
 * returns null until an instance wakes.
 */
using UnityEngine;

public class GameSavedVoiceObject : MonoBehaviour
{
    public Text_manager TextManager;
    
    private static GameSavedVoiceObject _instance;
    
    private void Awake()
    {
        _instance = this;
    }

    public static Text_manager GetTextManager()
    {
        if (_instance != null)
        {
            return _instance.TextManager;
        }
        
        return null;
    }
}
