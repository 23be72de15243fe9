// Stand-in for the Unity engine: Transform, RectTransform and the orthographic Camera (2D maths, only z turns points).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        Vector3 localPos;
        Vector3 localEuler;
        Vector3 localScaleValue = Vector3.one;

        internal void CopyLocal(Transform other)
        {
            localPos = other.localPos;
            localEuler = other.localEuler;
            localScaleValue = other.localScaleValue;
            if (this is RectTransform r && other is RectTransform o) r.CopyRect(o);
        }

        // World matrix: 2x2 (a b / c d) for x and y, translation (tx, ty), z handled apart.
        void World(out float a, out float b, out float c, out float d, out float tx, out float ty)
        {
            float rad = localEuler.z * Mathf.Deg2Rad, cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float la = cos * localScaleValue.x, lb = -sin * localScaleValue.y, lc = sin * localScaleValue.x, ld = cos * localScaleValue.y;
            if (parentValue == null)
            {
                a = la; b = lb; c = lc; d = ld; tx = localPos.x; ty = localPos.y;
                return;
            }
            parentValue.World(out var pa, out var pb, out var pc, out var pd, out var ptx, out var pty);
            a = pa * la + pb * lc; b = pa * lb + pb * ld;
            c = pc * la + pd * lc; d = pc * lb + pd * ld;
            tx = pa * localPos.x + pb * localPos.y + ptx;
            ty = pc * localPos.x + pd * localPos.y + pty;
        }

        float WorldZ { get { return localPos.z + (parentValue == null ? 0 : parentValue.WorldZ); } }
        float WorldAngle { get { return localEuler.z + (parentValue == null ? 0 : parentValue.WorldAngle); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            World(out var a, out var b, out var c, out var d, out var tx, out var ty);
            return new Vector3(a * p.x + b * p.y + tx, c * p.x + d * p.y + ty, p.z * lossyScale.z + WorldZ);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            World(out var a, out var b, out var c, out var d, out var tx, out var ty);
            float det = a * d - b * c, x = p.x - tx, y = p.y - ty;
            if (det == 0) return Vector3.zero;
            float sz = lossyScale.z;
            return new Vector3((d * x - b * y) / det, (-c * x + a * y) / det, sz == 0 ? 0 : (p.z - WorldZ) / sz);
        }

        Vector3 TransformDirection(Vector3 v)
        {
            float rad = WorldAngle * Mathf.Deg2Rad, cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            return new Vector3(cos * v.x - sin * v.y, sin * v.x + cos * v.y, v.z);
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPos : parentValue.TransformPoint(localPos); }
            set { localPos = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScaleValue;
                return parentValue == null ? s : Vector3.Scale(s, parentValue.lossyScale);
            }
        }

        static float Norm(float angle) { angle %= 360f; return angle < 0 ? angle + 360f : angle; }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(Norm(localEuler.x), Norm(localEuler.y), Norm(localEuler.z)); }
            set { localEuler = value; }
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(Norm(localEuler.x), Norm(localEuler.y), Norm(WorldAngle)); }
            set { localEuler = new Vector3(value.x, value.y, value.z - (parentValue == null ? 0 : parentValue.WorldAngle)); }
        }

        public Vector3 up
        {
            get { return TransformDirection(Vector3.up); }
            set { eulerAngles = new Vector3(0, 0, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg); }
        }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 pos = position, scale = lossyScale;
            float angle = WorldAngle;
            SetParentLocal(p);
            if (worldPositionStays)
            {
                position = pos;
                localEuler.z = angle - (p == null ? 0 : p.WorldAngle);
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            StandIn.Refresh(gameObject);
        }

        internal void SetParentLocal(Transform p)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Finds a child by name, or by a path of names below this transform.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal void CopyRect(RectTransform o) { sizeDelta = o.sizeDelta; }
    }

    /// <summary>Orthographic camera: the screen maps onto a box of 2 * orthographicSize world units high.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                var all = StandIn.AllComponents<Camera>().ToList();
                // When no camera is tagged MainCamera, this falls back to the first camera found.
                // Unity returns null instead.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The camera's rotation and its orthographic flag are ignored, so a perspective or rotated
        /// camera maps as an unrotated orthographic one. Unity takes both into account.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
    }
}
