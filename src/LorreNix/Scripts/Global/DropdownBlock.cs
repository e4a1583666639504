using UnityEngine;

namespace LorreNix.Parameters
{
    public class DropdownBlock : MonoBehaviour
    {
        public UnityEventInt OnValueChanged;
        private int selectedIndex;

        public void SetSelectedIndex(int index)
        {
            selectedIndex = index;
            OnValueChanged.Invoke(index);
        }

        [System.Serializable]
        public class UnityEventInt : UnityEngine.Events.UnityEvent<int>
        {

        }
    }
}
