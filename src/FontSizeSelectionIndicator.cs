/*
 * One option line that restyles itself on focus with the selected colour, font size and left
 * indent, forcing a layout rebuild. On unfocus it restores the colour and size captured in Awake
 * and removes the indent. Setting Text to an empty string deactivates the object, which is how
 * unused dialogue slots are hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class FontSizeSelectionIndicator : MonoBehaviour
{
    public Color selectedColor;
    public int selectedFontSize;
    public int indent;
    
    [SerializeField]
    private VerticalLayoutGroup _padding;
    [SerializeField]
    private TMP_Text _displayText;

    /// <summary>
    /// Captured in Awake; if the text component is missing, these keep their defaults and unfocus
    /// restores those.
    /// </summary>
    private Color _originalColor;
    private float _originalSize;

    public string Text
    {
        get
        {
            return _displayText.text;
        }
        set
        {
            // Any non-empty value reactivates the object, so reused slots reappear when given text
            // again.
            gameObject.SetActive(!value.Equals(string.Empty));
            if (_displayText != null)
            {
                _displayText.SetLocalizedText(value);
            }
        }
    }

    private void Awake()
    {
        if (_displayText != null)
        {
            _originalColor = _displayText.color;
            _originalSize = _displayText.fontSize;
        }
        else
        {
            Debug.LogError($"Missing TextMeshPro Component: {gameObject.name}");
        }
    }

    private void OnFocused()
    {
        if (_displayText != null)
        {
            _displayText.color = selectedColor;
            _displayText.fontSize = selectedFontSize;
        }

        if (_padding != null)
        {
            _padding.padding.left = indent;
        }
        
        // Rebuilds now so the new size and indent apply immediately rather than on the next layout
        // pass; unfocus does not rebuild.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    private void OnUnfocused()
    {
        if (_displayText != null)
        {
            _displayText.color = _originalColor;
            _displayText.fontSize = _originalSize;
        }
        
        if (_padding != null)
        {
            _padding.padding.left = 0;
        }
    }
}
