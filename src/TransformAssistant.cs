/*
 * Turns transform and RectTransform changes into a UnityEvent. Each enabled instance raises
 * TransformChanged when it is enabled, when its RectTransform dimensions change, and in LateUpdate
 * when hasChanged is set. A static per-Transform delegate table lets other code trigger the same
 * dispatch through DispatchChanged(Transform) or the extension method. Instances add their
 * dispatch to that table on enable and remove it on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Melvezo;

/// <summary>
/// 트랜스폼 변경/적용 이벤트 확인 유틸.
/// </summary>
[ExecuteInEditMode]
public class TransformAssistant : UIBehaviour
{
	[Serializable]
	public class RectTransformChangedEvent : UnityEvent<Transform> { }

    bool isDispatching;
	[SerializeField]
	RectTransformChangedEvent transformChanged = new RectTransformChangedEvent();
	public RectTransformChangedEvent TransformChanged { get { return transformChanged; } }

    /// <summary>
    /// Shared by all instances. Several delegates on one Transform are combined into one multicast
    /// Action, and removing the last one leaves the key mapped to null.
    /// </summary>
    static Dictionary<Transform, Action> listeners = new Dictionary<Transform, Action>();

	protected override void OnEnable()
	{
		base.OnEnable();
		DispatchChanged();
		AddListener(transform, DispatchChanged);
	}
	protected override void OnDisable()
	{
		base.OnDisable();
		RemoveListener(transform, DispatchChanged);
	}
	[UnityHandler]
	void LateUpdate()
	{
		if (transform.hasChanged)
		{
			DispatchChanged();
		}
	}
	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		DispatchChanged();
	}

    public static void DispatchChanged(Transform transform)
    {
        if (transform == null)
            return;
        if (listeners.ContainsKey(transform) == false)
            return;

        var action = listeners[transform];
        if (action == null)
            return;

        action();
    }

	public static void AddListener(Transform target, Action action)
	{
		if (!listeners.ContainsKey(target))
		{
			listeners.Add(target, action);
			return;
		}

		listeners[target] = listeners[target] + action;
	}

	public static void RemoveListener(Transform target, Action action)
	{
		if (!listeners.ContainsKey(target))
			return;
		
		listeners[target] = listeners[target] - action;
	}

	void DispatchChanged()
	{
		// Guards against a TransformChanged listener moving the transform and starting a nested
		// dispatch on the same instance.
		if (isDispatching)
		{
			Debug.LogWarning("Already dispatching... Infinite loop?");
			return;
		}

		isDispatching = true;

		TransformChanged.Invoke(transform);
		// Cleared after listeners run, so moves made by the listeners themselves do not fire again
		// in the next LateUpdate.
		transform.hasChanged = false;

		isDispatching = false;
	}
}

public static class TransformAssistantEx
{
	public static void DispatchChanged(this Transform transform)
	{
		TransformAssistant.DispatchChanged(transform);
	}	
}
