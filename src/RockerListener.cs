/*
 * Passes pointer down, up and drag events from the EventSystem to Action fields that other code
 * assigns.
 */
using UnityEngine.EventSystems;

public class RockerListener : UnityEngine.MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IDragHandler
{
    public System.Action<PointerEventData> onPointerDown;
    public System.Action<PointerEventData> onDrag;
    public System.Action<PointerEventData> onPointerUp;
    public void OnPointerDown(PointerEventData eventData)
    {
        // A callback left null is skipped, so each event may be handled or not independently.
        if (onPointerDown != null)
        {
            onPointerDown(eventData);
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUp != null)
        {
            onPointerUp(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(eventData);
        }
    }
}
