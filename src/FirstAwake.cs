/*
 * Creates an "Execution" object when none exists, keeping it inactive until its InitialExecution
 * gets BootstrapName, so that the component's Awake already sees the name.
 */
using Melvezo;
using UnityEngine;

public class FirstAwake : MonoBehaviour
{
    private void Awake()
    {
        var initialObject = GameObject.Find("Execution");
        if (initialObject == null)
        {
            initialObject = new GameObject("Execution");
            initialObject.SetActive(false);
            var component = initialObject.AddComponent<Melvezo.InitialExecution>();
            component.BootstrapName = "MVEditorBootstrap";
            initialObject.SetActive(true);
        }
    }
}
