/*
 * Mirrors a base renderer's current frame onto another renderer by sprite name. The base sprite's
 * name has PrefixToRemove's length cut from the front and PrefixToAdd put before it, and the
 * result is looked up among PossibleSprites. LateUpdate rebuilds the sprite only when the base
 * sprite changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyncUpFrames : MonoBehaviour, IPausable
{
    public Sprite[] PossibleSprites;
    public SpriteRenderer BaseRenderer;
    public SpriteRenderer OurRenderer;
    public string PrefixToAdd;
    public string PrefixToRemove;

    private Dictionary<string, Sprite> _sprites;
    private Sprite _previousBaseSprite;
    private int _prefixSizeToRemove;
    
    private void Awake()
    {
        _sprites = new Dictionary<string, Sprite>(PossibleSprites.Length);
        // Only the length of PrefixToRemove is used, not its characters. For example, a
        // five-letter prefix turns "hero_run_0" into "run_0", and PrefixToAdd "hat_" then gives
        // "hat_run_0".
        _prefixSizeToRemove = PrefixToRemove.IsEmpty() ? -1 : PrefixToRemove.Length;

        Sprite sprite;
        for (int i = 0; i < PossibleSprites.Length; i++)
        {
            sprite = PossibleSprites[i];
            // Loading stops at the first null entry, so later sprites are ignored. For duplicate
            // names the first sprite is kept.
            if (sprite == null)
                break;
            if (!_sprites.ContainsKey(sprite.name))
                _sprites.Add(sprite.name, sprite);
        }
    }
    
    private void Start()
    {
        updateSprite();
    }
    
    private void LateUpdate()
    {
        if (BaseRenderer.sprite != _previousBaseSprite)
            updateSprite();
    }

    private void updateSprite()
    {
        var sprite = BaseRenderer.sprite;
        
        if (sprite == null)
        {
            OurRenderer.sprite = null;
        }
        else
        {
            string spriteName;
            if (_prefixSizeToRemove > 0)
                spriteName = PrefixToAdd + sprite.name.Remove(0, _prefixSizeToRemove);
            else
                spriteName = PrefixToAdd + sprite.name;

            // A name with no match clears our sprite instead of keeping the previous one.
            if (_sprites.ContainsKey(spriteName))
                OurRenderer.sprite = _sprites[spriteName];
            else
                OurRenderer.sprite = null;
        }

        _previousBaseSprite = sprite;
    }
}
