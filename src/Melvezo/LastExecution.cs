/*
 * Closes each frame phase after other scripts: execution order 32000 puts its FixedUpdate, Update
 * and LateUpdate late, ending each phase in GameSystem, and a coroutine calls OnDisplaying at
 * every end of frame.
 */
using System.Collections;
using UnityEngine;

namespace Melvezo
{
[AddComponentMenu("SUF/LastExecution")]
[DefaultExecutionOrder(32000)]
public class LastExecution : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(ExecutionInEndOfFrame());
    }

    void FixedUpdate()
    {
        GameSystem.EndFixedUpdate();
    }

    void Update()
    {
        GameSystem.LastUpdate();
    }

    void LateUpdate()
    {
        GameSystem.LateUpdate();
        GameSystem.EndFrame();
    }

    IEnumerator ExecutionInEndOfFrame()
    {
        for (var yield = new WaitForEndOfFrame(); true; )
        {
            yield return yield;
            GameSystem.OnDisplaying();
        }
    }
}
} // namespace Melvezo
