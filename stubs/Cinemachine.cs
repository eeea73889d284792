// Stand-in for the Cinemachine package, written from what src/ calls: a virtual camera whose lens
// field of view the camera stand-in (UnityEngine.Camera) takes up, as Cinemachine's brain would.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60 };
    }
}
