// Stand-in for the Unity engine (the Transform hierarchy with its position, rotation and scale); it draws nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => lp = par is null ? value : par.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => par is null ? lr : Quaternion.Mul(par.rotation, lr);
            set => lr = par is null ? value : Quaternion.Mul(Quaternion.Inverse(par.rotation), value);
        }

        internal Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        internal Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.par) p = t.lr * Vector3.Scale(p, t.ls) + t.lp;
            return p;
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        public Transform parent { get => par; set => SetParent(value); }

        public int childCount => children.Count;

        /// <summary>
        /// Walks a copy of the child list taken when enumeration starts, so reparenting inside a
        /// loop does not change what it visits; Unity's enumerator reads the live child list by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Keeps the world position, rotation and scale, as the engine does.
        public void SetParent(Transform p) => SetParent(p, true);

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            for (var t = p; t != null; t = t.par)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself or of one of its children"); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = p == null ? scale : Vector3.Divide(scale, p.lossyScale);
            }
            Engine.Refresh(go);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = Quaternion.Mul(lr, Quaternion.Euler(xAngle, yAngle, zAngle));
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // Copies the local values and the place in the hierarchy into a replacement transform.
        internal void MoveTo(Transform t)
        {
            t.lp = lp; t.lr = lr; t.ls = ls; t.par = par;
            if (par != null) par.children[par.children.IndexOf(this)] = t;
            t.children.AddRange(children);
            foreach (var c in children) c.par = t;
            children.Clear();
            par = null;
        }
    }
}
