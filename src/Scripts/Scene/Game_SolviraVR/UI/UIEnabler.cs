/*
 * Locks or unlocks a group of UI widgets through the Interactable property, and recolours their
 * fill images and texts to match. Null list entries are skipped. OnValidate reapplies the state
 * whenever the serialized field is edited in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIEnabler : MonoBehaviour 
{
	public bool Interactable
	{
		get{
            return _interactable;
		}
		set{
            // Returns early on an unchanged value, so widgets are touched only on a real change.
            // Setting the current value again does not restore colours that other code has
            // changed.
            if (_interactable == value) return;
            _interactable = value;
            InteractableChanged ();
		}
	}
	[SerializeField]
    [Tooltip("Should the elements be interactable?")]
	private bool _interactable = true;

	[SerializeField]
	[Tooltip("The Selectables to enable/disable")]
	private List<Selectable> _selectables = new List<Selectable>();
    [SerializeField]
    [Tooltip("Image used to do the fill")]
    private List<Image> _fillImages = new List<Image>();

    [SerializeField]
    [Tooltip("The normal fill color")]
	private Color _fillColor = new Color32 (0, 232, 232, 255);
	[SerializeField]
	[Tooltip("The non-interactable fill color")]
	private Color _fillColorDisabled = new Color32 (156, 156, 156, 255);

	[SerializeField]
	[Tooltip("Texts elements to disable")]
	private List<Text> _texts = new List<Text> ();
	[SerializeField]
	[Tooltip("The normal text color")]
	private Color _textColor = Color.white;
	[SerializeField]
	[Tooltip("The non-interactable text color")]
	private Color _textColorDisabled = new Color32 (185, 185, 185, 255);

	/// <summary>
	/// Both branches walk the same three lists, giving each entry either the normal interactable
	/// flag and colour or the disabled ones.
	/// </summary>
	private void InteractableChanged(){
        if (Interactable) {
            foreach (Selectable s in _selectables) {
                if (s == null) continue;
                s.interactable = true;
            }
			foreach (Image f in _fillImages)
			{
				if (f == null) continue;
                f.color = _fillColor;
			}
			foreach (Text t in _texts)
			{
				if (t == null) continue;
                t.color = _textColor;
			}
        } else {
            foreach (Selectable s in _selectables) {
                if (s == null) continue;
                s.interactable = false;
            }
			foreach (Image f in _fillImages)
			{
				if (f == null) continue;
                f.color = _fillColorDisabled;
			}
			foreach (Text t in _texts)
			{
				if (t == null) continue;
                t.color = _textColorDisabled;
			}
		}
	}

	/// <summary>
	/// An editor callback, so a change to _interactable in the Inspector is previewed directly,
	/// without the property's change check.
	/// </summary>
	void OnValidate(){

        InteractableChanged ();
	}
}
