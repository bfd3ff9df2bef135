/*
 * Forwards Unity EventSystem drag callbacks on this object to plain C# events, and tracks whether
 * a drag is in progress, so subscribers need not implement the handler interfaces.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectEventHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public event Action OnBeginDragEvent;
	public event Action OnEndDragEvent;
	public event Action OnDragEvent;

	/// <summary>
	/// True between OnBeginDrag and OnEndDrag.
	/// </summary>
	[HideInInspector]
	public bool dragging;

	public void OnBeginDrag(PointerEventData pointerEventData)
	{
		dragging = true;
		if (OnBeginDragEvent != null)
		{
			OnBeginDragEvent();
		}
	}

	public void OnEndDrag(PointerEventData pointerEventData)
	{
		dragging = false;
		if (OnEndDragEvent != null)
		{
			OnEndDragEvent();
		}
	}

	public void OnDrag(PointerEventData pointerEventData)
	{
		if (OnDragEvent != null)
		{
			OnDragEvent();
		}
	}
}
