/*
 * Spins the object each frame by adding Speed times the frame time to its local Euler angles.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/" + CLASS_NAME)]
    public partial class Rotator : MonoBehaviour
    {
        void Awake()
        {
            tr = GetComponent<Transform>();
        }

        void Update()
        {
            Vector3 rot = tr.localRotation.eulerAngles;
            rot += Speed * Time.deltaTime;
            tr.localRotation = Quaternion.Euler(rot);
        }
    }
} // namespace Melvezo
