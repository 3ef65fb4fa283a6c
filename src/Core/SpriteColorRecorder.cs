/*
 * Holds a public colour for other components to store and read.
 */
using UnityEngine;

namespace Core
{
    public class SpriteColorRecorder : MonoBehaviour
    {
        public Color color;
    }
}
