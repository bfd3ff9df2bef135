/*
 * Watches a UI element for pointer presses and releases and forwards each one to plain C# events
 * and to UnityEvents wired in the Inspector, passing the pointer data. While the pointer stays
 * down, Update sets longHold once more than 0.3 seconds have passed since the press.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable]
public class ButtonEvent : UnityEvent<PointerEventData>
{
}

public class ButtonEventHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    //長押し判定用
    [HideInInspector]
    public bool longHold;
    private bool isDown;
    private float delay = 0.3f;

    private float lastIsDownTime;
    public event Action OnPointerDownEvent;
    public event Action OnPointerUpEvent;

    [SerializeField]
    public ButtonEvent OnPointerDownUnityEvent;

    [SerializeField]
    public ButtonEvent OnPointerUpUnityEvent;

    void Update()
    {
        if (isDown)
        {
            if (Time.time - lastIsDownTime > delay)
            {
                // Once set, longHold stays true after release and is only cleared by the next
                // press.
                longHold = true;
                // Restarting the timer makes the check fire again every 0.3 seconds while the
                // pointer stays held.
                lastIsDownTime = Time.time;
            }
        }
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        // Clearing here rather than on release lets handlers of the up event still read whether
        // the press was long.
        longHold = false;
        isDown = true;
        lastIsDownTime = Time.time;
        if (OnPointerDownEvent != null)
        {
            OnPointerDownEvent();
        }

        if (OnPointerDownUnityEvent != null)
        {
            OnPointerDownUnityEvent.Invoke(pointerEventData);
        }
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        isDown = false;
        if (OnPointerUpEvent != null)
        {
            OnPointerUpEvent();
        }

        if (OnPointerUpUnityEvent != null)
        {
            OnPointerUpUnityEvent.Invoke(pointerEventData);
        }
    }
}
