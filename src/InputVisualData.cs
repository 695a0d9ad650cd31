/*
 * Describes how one input is drawn: by a keyboard key code or a controller template element id,
 * each shown or hidden in the inspector by isKeyboard, with normal and pressed sprites.
 */
using NaughtyAttributes;
using Rewired;
using UnityEngine;

[CreateAssetMenu(fileName = "Input Visual Data", menuName = "Input/New Input Visual Data")]
public class InputVisualData : ScriptableObject
{
    public enum InputVisualType
    {
        Keyboard,
        Controller,
    }

    public const float SPRITE_DURATION = 0.5f;

    public InputVisualType Type;
    /// <summary>
    /// HideIf and ShowIf look up isKeyboard by name, so renaming that method breaks the inspector
    /// toggling.
    /// </summary>
    [HideIf("isKeyboard")]
    public int InputTemplateElementId;
    [ShowIf("isKeyboard")]
    public KeyCode KeyboardCode;

    public Sprite sprite;
    public Sprite pressedSprite;

    //Indexes for xml sprite caching
    public int spriteIndex;
    public int pressedSpriteIndex;

    //Optional - We will just be using sprite swapping mainly.
    public RuntimeAnimatorController StandardVisual;

    public bool isKeyboard()
    {
        return Type == InputVisualType.Keyboard;
    }
}
