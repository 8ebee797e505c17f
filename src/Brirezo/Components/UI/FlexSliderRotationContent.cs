/*
 * Keeps three reusable slide containers in a rotating window around the parent FlexSlider's
 * current slide, so content can scroll without creating more objects. Start creates them from the
 * prefab at -1, 0 and +1 slide widths and subscribes to the slider's ChangedEvent, which leaves
 * the list in the order previous, current, next. On each slide, the container that dropped off one
 * end moves to the other end of the list. It is then placed one slide beyond the new current
 * index, and ChangedEvent reports the direction so owners can refill the containers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brirezo.Components.UI
{
    public class FlexSliderRotationContent : MonoBehaviour
    {
        List<GameObject> _containers = new List<GameObject>();
        /// <summary>
        /// These accessors index the list directly, so they throw until Start has added the three
        /// containers.
        /// </summary>
        public GameObject previous { get { return _containers[0]; } }
        public GameObject current { get { return _containers[1]; } }
        public GameObject next { get { return _containers[2]; } }
        public GameObject containerPrefab;

        void Start()
        {
            // The parent object must carry a FlexSlider, because its slideWidth spaces the
            // containers and its ChangedEvent drives the rotation.
            FlexSlider flexSlider = transform.parent.gameObject.GetComponent<FlexSlider>();
            flexSlider.ChangedEvent += OnSlided;
            for (var i = -1; i <= 1; i++)
            {
                var container = Instantiate(containerPrefab);
                container.transform.SetParent(transform, false);
                var position = container.transform.localPosition;
                // This offsets from the prefab's own x, so with slideWidth 100 and a prefab at x 0
                // the containers sit at -100, 0 and 100.
                position.x = position.x + i * flexSlider.slideWidth;
                container.transform.localPosition = position;
                _containers.Add(container);
            }
        }

        void OnSlided(FlexSlider flexSlider)
        {
            // An equal index also takes the backward branch.
            if (flexSlider.currentIndex > flexSlider.previousIndex)
            {
                Forward(flexSlider);
                OnChangedEvent(true);
            }
            else
            {
                Backward(flexSlider);
                OnChangedEvent(false);
            }
        }

        void Forward(FlexSlider flexSlider)
        {
            var previous = _containers[0];
            _containers.RemoveAt(0);
            _containers.Add(previous);
            var position = previous.transform.localPosition;
            // The x value is absolute, one slide past the new current index; with slideWidth 100
            // and currentIndex 1 the recycled container lands at x 200.
            position.x = flexSlider.slideWidth * (flexSlider.currentIndex + 1);
            previous.transform.localPosition = position;
        }
        
        void Backward(FlexSlider flexSlider)
        {
            var next = _containers[_containers.Count-1];
            _containers.RemoveAt(_containers.Count-1);
            _containers.Insert(0, next);
            var position = next.transform.localPosition;
            // This mirrors Forward; with slideWidth 100 and currentIndex 3 the recycled container
            // lands at x 200, one slide before the new current.
            position.x = flexSlider.slideWidth * (flexSlider.currentIndex - 1);
            next.transform.localPosition = position;
        }
        /// <summary>
        /// ChangedEvent is raised only after the list has rotated, so handlers that read current
        /// see the new centre container.
        /// </summary>
        public event Action<FlexSliderRotationContent, bool> ChangedEvent;
        void OnChangedEvent(bool forwardDirection)
        {
            if (ChangedEvent != null) ChangedEvent(this, forwardDirection);
        }
    }
}
