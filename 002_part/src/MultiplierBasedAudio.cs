using UnityEngine;

namespace ZallaTix
{
    /// <summary>
    /// The base game's win music, picked by the win's multiplier of the bet; it plays on the
    /// AudioSource of its GameObject (no sound on this host).
    /// </summary>
    public class MultiplierBasedAudio : MonoBehaviour
    {
    }
}
