using UnityEngine;

namespace ZallaTix
{
    /// <summary>
    /// A button image that shows a state, as the classic machines' spin button does.
    /// </summary>
    public class StateButton : MonoBehaviour
    {
        public StateButtonState State { get; set; }
    }
}
