// Plain stand-in for Unity's Transform, RectTransform, Rect and RectTransformUtility, written from
// the game's callers. World values come from the parent chain (translation, rotation, scale per
// axis); UI rects are plain 2D math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT == null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(parentT.rotation) * (value - parentT.position), s = parentT.lossyScale;
                localPosition = new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
            }
        }

        static float Div(float _a, float _b) => _b == 0 ? 0 : _a / _b;

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>
        /// In this stub parent can only be read, and only SetParent changes it; Unity's
        /// Transform.parent can also be set.
        /// </summary>
        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int _index) => children[_index];

        public void SetParent(Transform _parent) => SetParent(_parent, true);

        public void SetParent(Transform _parent, bool _worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(_parent);
            if (_worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 s = parentT == null ? Vector3.one : parentT.lossyScale;
                localScale = new Vector3(Div(scale.x, s.x), Div(scale.y, s.y), Div(scale.z, s.z));
            }
            gameObject.Refresh();
        }

        public void LookAt(Transform _target) => LookAt(_target.position);

        public void LookAt(Vector3 _point)
        {
            Vector3 dir = _point - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir);
        }

        /// <summary>
        /// Turns about an axis of its own (local) space.
        /// </summary>
        public void Rotate(Vector3 _axis, float _angle) => localRotation = localRotation * Quaternion.AngleAxis(_angle, _axis);

        /// <summary>
        /// A snapshot of the children, so destroying them while enumerating is safe.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void Attach(Transform _parent)
        {
            parentT?.children.Remove(this);
            parentT = _parent;
            _parent?.children.Add(this);
        }

        internal void CopyLocal(Transform _from)
        {
            localPosition = _from.localPosition;
            localRotation = _from.localRotation;
            localScale = _from.localScale;
        }
    }

    /// <summary>
    /// Anchors sit at the parent's centre: anchoredPosition is localPosition's x and y.
    /// </summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub the size is fixed at 100 by 100 and the pivot at the centre, and neither
        /// can be set, unlike Unity's RectTransform. So rect is always (-50, -50, 100, 100).
        /// </summary>
        public Vector2 sizeDelta { get; } = new Vector2(100, 100);
        public Vector2 pivot { get; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float _x, float _y, float _width, float _height) { x = _x; y = _y; width = _width; height = _height; }

        public float xMin => x;
        public float yMin => y;
    }

    /// <summary>
    /// Screen space is world x/y; a rect's local point is the screen point less its position.
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera _cam, Vector3 _worldPoint) => new Vector2(_worldPoint.x, _worldPoint.y);

        /// <summary>
        /// This stub ignores the camera, applies none of the rect's rotation or scale, and always
        /// returns true. Unity returns false when the screen point cannot reach the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector2 _localPoint)
        {
            _localPoint = _screenPoint - (Vector2)_rect.position;
            return true;
        }
    }
}
