// Stand-in of Unity Standard Assets' image effect BlurOptimized (camera blur): holds its settings, draws nothing. See README.md.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3.0f;
    }
}
