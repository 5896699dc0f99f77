// Stand-in for Unity's Transform: local position, rotation (about z) and scale under a parent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set
            {
                Vector3 world = value.eulerAngles, up = parentTransform == null ? Vector3.zero : parentTransform.rotation.eulerAngles;
                // World and parent angles are subtracted axis by axis, which matches Unity only
                // for turns about a single axis.
                localRotation = Quaternion.Euler(world.x - up.x, world.y - up.y, world.z - up.z);
            }
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 local) => position + rotation * Scale(lossyScale, local);

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            // Only the z angle of the world rotation is undone, where Unity inverts the full
            // rotation.
            Vector3 turned = Quaternion.Euler(0, 0, -rotation.eulerAngles.z) * (world - position), scale = lossyScale;
            return new Vector3(turned.x / scale.x, turned.y / scale.y, turned.z / scale.z);
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>Setting the parent keeps the world position, rotation and scale, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            Quaternion turn = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                rotation = turn;
                Vector3 up = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(scale.x / up.x, scale.y / up.y, scale.z / up.z);
            }
            gameObject.Awaken();
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void CopyLocal(Transform source, Transform newParent)
        {
            parentTransform = newParent;
            newParent?.children.Add(this);
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }
    }
}
