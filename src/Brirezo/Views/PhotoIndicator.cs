/*
 * Keeps a row of dots, one per item, with exactly one marked selected, and tracks which one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brirezo.Views
{
    public class PhotoIndicator : MonoBehaviour
    {
        [SerializeField] GameObject DotPrefab;
        int _currentIndex;
        public int currentIndex { get { return _currentIndex; } }
        List<GameObject> _dots = new List<GameObject>();

        public void Rebuild(int size)
        {
            // Existing dots are reused; only the surplus is destroyed or the shortfall created,
            // and the first dot is then selected.
            while (_dots.Count > size)
            {
                Destroy(_dots[_dots.Count-1]);
                _dots.RemoveAt(_dots.Count-1);
            }
            while (_dots.Count < size)
            {
                var dot = Instantiate(DotPrefab);
                dot.transform.SetParent(transform, false);
                _dots.Add(dot);
            }
            Select(0);
        }

        public void Next()
        {
            // Wraps to the first dot; with 3 dots, index 2 goes to 0. There must be at least one
            // dot, because the count is the modulus.
            Select((_currentIndex + 1) % _dots.Count);
        }

        void Select(int index)
        {
            for (var i = 0; i < _dots.Count; i++)
            {
                _dots[i].GetComponent<PhotoIndicatorDot>().selected = (i == index);
            }
            _currentIndex = index;
        }
    }
}
