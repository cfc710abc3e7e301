/*
 * Debug overlay that, while printLog is on, raycasts every frame at the mouse position through the
 * current EventSystem and writes each hit object's hierarchy path into the text, one line per hit.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Raycast 결과 찍어보기
/// </summary>
public class RaycastObjectList : UIBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private bool printLog;

    private void Update()
    {
        text.enabled = printLog;
        if (!printLog || EventSystem.current == null)
        {
            return;
        }

        var pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, results);

        var sb = new StringBuilder();
        results.ForEach(result =>
        {
            var names = new Stack<string>();
            // The loop stops at the root, so the root's name is left out: a hit on
            // Canvas/Panel/Button prints Panel/Button. A hit on the root itself leaves the stack
            // empty, so the line falls back to the object's own name.
            for (var current = result.gameObject.transform; current.parent != null; current = current.parent)
            {
                names.Push(current.name);
            }

            while (names.Count > 1)
            {
                sb.AppendFormat("{0}/", names.Pop());
            }
            sb.AppendLine(names.Count > 0 ? names.Pop() : result.gameObject.name);
        });

        text.text = sb.ToString();
    }
}
