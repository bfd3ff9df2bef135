/*
 * Pointer handler for the chat area. It fires chatMessagerEvent when a drag begins. On a pointer
 * release while no drag is marked, it fires the event again and passes the release to the Utage UI
 * manager as a pointer down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Utage;

public class ChatMessagerEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public UnityEvent chatMessagerEvent;

    public AdvUguiManager uguiManager;

    bool isDrag;

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        if (chatMessagerEvent != null)
        {
            chatMessagerEvent.Invoke();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDrag)
        {
            if (chatMessagerEvent != null)
            {
			    chatMessagerEvent.Invoke();
                // The manager is called only when the event is assigned.
                uguiManager.OnPointerDown(eventData);
            }
        }
    }
}
