/*
 * Turns drag gestures into movement deltas in world space, one per drag event, and publishes them
 * through DragEvent.
 */
#region

using System;
using UnityEngine;
using UnityEngine.EventSystems;

#endregion

public class FigureDrag : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        private Vector2 _previousPosition;

        public event Action<Vector2> DragEvent;


        public void OnBeginDrag(PointerEventData e)
        {
            // Sets the last position so the first OnDrag delta is measured from the point where
            // the drag began.
            this._previousPosition = this.GetPointerPosition(e);
        }


        public void OnDrag(PointerEventData e)
        {
            var currentPosition = this.GetPointerPosition(e);

            // Example: a previous position of (1, 2) and a current one of (1.5, 2) give a delta of
            // (0.5, 0). Storing the current position makes the next delta relative to this event.
            var delta = currentPosition - this._previousPosition;

            this._previousPosition = currentPosition;

            if (this.DragEvent != null)
            {
                this.DragEvent(delta);
            }
        }

        /// <summary>
        /// Converts the screen point through the camera that received the press, using z 0, and
        /// drops the depth from the result.
        /// </summary>
        private Vector2 GetPointerPosition(PointerEventData e)
        {
            var position = e.pressEventCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y));
            return new Vector2(position.x, position.y);
        }
}
