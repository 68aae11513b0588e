// Stand-in for the engine's physics types: colliders, rigidbody, collision data, Physics.Raycast.
// Nothing is simulated: bodies keep their values, forces change the velocity plainly, and the host
// raises collisions and triggers itself. Raycast tests the ray against the enabled colliders' shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }
        static float Dt { get { return Time.fixedDeltaTime; } }
        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * (Dt / mass);
                case ForceMode.Acceleration: return f * Dt;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        /// <summary>
        /// Velocity changes as soon as this is called. Unity instead gathers added forces and
        /// applies them in its next physics step, so there the velocity read right after AddForce
        /// is still the old value.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode) { if (!isKinematic) velocity += Change(f, mode, mass); }
        public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
        /// <summary>
        /// Torque is divided by mass here. Unity divides torque by the body's inertia tensor, so
        /// angular results differ from Unity for any body shape.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode) { if (!isKinematic) angularVelocity += Change(t, mode, mass); }
        public void AddRelativeTorque(Vector3 t) { AddTorque(transform.rotation * t); }
        public void AddRelativeTorque(Vector3 t, ForceMode mode) { AddTorque(transform.rotation * t, mode); }
        public void AddForceAtPosition(Vector3 f, Vector3 pos) { AddForceAtPosition(f, pos, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode) { AddForce(f, mode); AddTorque(Vector3.Cross(pos - worldCenterOfMass, f), mode); }
        /// <summary>
        /// The transform is set at once. Unity applies MoveRotation to the body during its next
        /// physics step.
        /// </summary>
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent(typeof(Rigidbody)) as Rigidbody; if (r != null) return r; } return null; }
        }
        // local shape as a box (center, size) used by Raycast and bounds
        internal virtual bool Box(out Vector3 c, out Vector3 s) { c = Vector3.zero; s = Vector3.one; return true; }
        public Bounds bounds
        {
            get
            {
                Vector3 c, s; Box(out c, out s);
                var b = new Bounds(Point(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(Point(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
        public Vector3 ClosestPointOnBounds(Vector3 p) { Bounds b = bounds; return Vector3.Min(Vector3.Max(p, b.min), b.max); }
        internal Vector3 Point(Vector3 local) { return transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale); }
        internal virtual bool Hit(Ray ray, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 c, s; if (!Box(out c, out s)) return false;
            Quaternion inv = Quaternion.Inverse(transform.rotation); Vector3 sc = transform.lossyScale;
            if (sc.x == 0 || sc.y == 0 || sc.z == 0) return false;
            Vector3 lo = inv * (ray.origin - transform.position), ld = inv * ray.direction;
            lo = new Vector3(lo.x / sc.x, lo.y / sc.y, lo.z / sc.z) - c; ld = new Vector3(ld.x / sc.x, ld.y / sc.y, ld.z / sc.z);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = s[i] / 2;
                if (Math.Abs(ld[i]) < 1e-9f) { if (lo[i] < -h || lo[i] > h) return false; continue; }
                float t1 = (-h - lo[i]) / ld[i], t2 = (h - lo[i]) / ld[i];
                float sg = -1; if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            // A ray whose origin is inside the box counts as a hit at distance 0. Unity's
            // Physics.Raycast does not detect colliders that contain the ray's origin.
            dist = tmin >= 0 ? tmin : 0;
            Vector3 n = Vector3.zero; if (axis >= 0 && tmin >= 0) n[axis] = sign;
            normal = (transform.rotation * new Vector3(n.x / sc.x, n.y / sc.y, n.z / sc.z)).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override bool Box(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool Box(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * radius * 2; return true; }
        internal override bool Hit(Ray ray, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 sc = transform.lossyScale, wc = Point(center);
            float r = radius * Math.Max(Math.Abs(sc.x), Math.Max(Math.Abs(sc.y), Math.Abs(sc.z)));
            Vector3 oc = ray.origin - wc;
            float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            if (disc < 0) return false;
            float sq = (float)Math.Sqrt(disc), t = -b - sq;
            if (t < 0) t = -b + sq;
            if (t < 0) return false;
            // An origin inside the sphere gives a hit at distance 0. Unity's raycast would not
            // report this collider at all.
            if (cc <= 0) t = 0;
            dist = t; normal = (ray.GetPoint(t) - wc).normalized;
            return true;
        }
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point, normal, forwardDir;
        public float force, forwardSlip;
    }

    // A wheel touches the ground when the host says so (isGrounded, groundHit).
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, suspensionDistance = 0.1f, mass = 1f, motorTorque, brakeTorque, steerAngle, rpm;
        public bool isGrounded;
        public WheelHit groundHit;
        public bool GetGroundHit(out WheelHit hit) { hit = isGrounded ? groundHit : default(WheelHit); return isGrounded; }
        internal override bool Box(out Vector3 c, out Vector3 s) { c = center; s = Vector3.zero; return false; }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        { this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider; }
    }

    // Built by the host when it raises OnCollisionEnter/Stay/Exit; collider is the other object's collider.
    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { var r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { var t = transform; return t != null ? t.gameObject : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
        // nearest enabled collider of an active object on a layer in the mask
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            var all = RaycastAll(ray, distance, layerMask);
            hit = default(RaycastHit);
            if (all.Length == 0) return false;
            hit = all[0];
            foreach (var h in all) if (h.distance < hit.distance) hit = h;
            return true;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return list.ToArray();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (c == null || !c.enabled || !c.gameObject.active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d; Vector3 n;
                if (c.Hit(ray, out d, out n) && d <= distance)
                    list.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = n });
            }
            return list.ToArray();
        }
    }
}
