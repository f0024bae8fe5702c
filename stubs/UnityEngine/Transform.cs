// Stand-in for UnityEngine (Unity's engine API): Transform and RectTransform (hierarchy, local and world space).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }

        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.TransformPoint(localPositionField);
            set => localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.LookRotation(Vector3.Cross(value, Vector3.up), Vector3.up); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? v : parentField.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationField) * (p - localPositionField);
            return Divide(v, localScaleField);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        static Vector3 Divide(Vector3 v, Vector3 s) => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);


        // ---- hierarchy ----
        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            GameObject go = gameObject;
            bool before = go.activeInHierarchy;
            Transform old = parentField;
            SetParentNoNotify(p, worldPositionStays);
            // Only the old and new parents hear OnTransformChildrenChanged; unlike Unity, this
            // stub sends no OnTransformParentChanged to the moved object.
            old?.ChildrenChanged();
            p?.ChildrenChanged();
            if (before != go.activeInHierarchy)
            {
                if (before) Host.Deactivate(go);
                else Host.Activate(go);
            }
        }
        internal void SetParentNoNotify(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScaleField = p == null ? scale : Divide(scale, p.lossyScale);
            }
        }
        internal void ChildrenChanged()
        {
            if (!destroyed) Host.SendToObject(gameObject, "OnTransformChildrenChanged");
        }

        /// <summary>
        /// In this stub, root transforms always report 0 and SetSiblingIndex does nothing for them;
        /// Unity orders roots among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentField == null ? 0 : parentField.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            List<Transform> list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            parentField.ChildrenChanged();
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Direct children by name; a path "a/b" descends (inactive children are found too, as in Unity).
        public Transform Find(string n) => Find(n, false);
        internal Transform Find(string n, bool includeSelf)
        {
            string[] parts = n.Split('/');
            Transform t = this;
            for (int i = 0; i < parts.Length; i++)
            {
                if (i == 0 && includeSelf) { if (t.name != parts[0]) return null; continue; }
                t = t.children.Find(c => c.name == parts[i]);
                if (t == null) return null;
            }
            return t;
        }

        // Walks the children by index, like Unity's enumerator.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    // A UI box. Its world position is its point on screen; rect comes from sizeDelta and pivot.
    public partial class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This property is only stored: setting it moves no edge, whereas Unity's setter changes
        /// sizeDelta and anchoredPosition.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
