/*
 * Passes a chosen index straight to the OnValueChanged listeners; the selection is neither stored
 * nor range-checked.
 */
using UnityEngine;

namespace LorreNix.Parameters
{
    public class DropdownBlock : MonoBehaviour
    {
        public UnityEventInt OnValueChanged;

        public void SetSelectedIndex(int index)
        {
            OnValueChanged.Invoke(index);
        }

        [System.Serializable]
        public class UnityEventInt : UnityEngine.Events.UnityEvent<int>
        {

        }
    }
}
