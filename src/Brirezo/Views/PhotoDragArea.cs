/*
 * Turns pointer drags over this area into world-space movement deltas raised through DragEvent,
 * one per drag callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brirezo.Views
{
    public class PhotoDragArea : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        Vector2 _previousPosition;
        public event Action<Vector2> DragEvent;

        public void OnBeginDrag(PointerEventData e)
        {
            // Recording the start point makes the first OnDrag delta measure from where the drag
            // began.
            _previousPosition = GetPointerPosition(e);
        }

        public void OnDrag(PointerEventData e)
        {
            var position = GetPointerPosition(e);
            var  delta = position - _previousPosition;
            _previousPosition = position;
            if (DragEvent != null) DragEvent(delta);
        }

        Vector2 GetPointerPosition(PointerEventData e)
        {
            // The press camera converts the point with z 0, and only x and y are kept.
            var worldPosition = e.pressEventCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y));
            return new Vector2(worldPosition.x, worldPosition.y);
        }
    }
}
