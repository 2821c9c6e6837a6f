// Stand-in for Unity's physics (the engine is not here): colliders, rigidbodies and physic materials hold the values
// set on them; nothing moves or collides by itself. AddForce/AddTorque change the velocities; Physics.OverlapSphere
// finds the enabled colliders of the active scene objects whose position is within the radius; a ray hits the enabled
// colliders' world bounds (boxes), nearest first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, every query here tests only box bounds, and Simulate, IgnoreCollision,
    /// Linecast, SphereCast, SweepTest and SetDensity do nothing or always report no hit, where
    /// Unity runs or queries a real simulation.
    /// </summary>
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; } = PhysicMaterialCombine.Average;
        public PhysicMaterialCombine bounceCombine { get; set; } = PhysicMaterialCombine.Average;
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Collider : Component
    {
        private bool m_enabled = true;
        private PhysicMaterial m_shared_material;
        private bool m_material_instanced;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody { get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; } }
        public PhysicMaterial sharedMaterial { get { return m_shared_material; } set { m_shared_material = value; m_material_instanced = false; } }
        /// The collider's own copy of its shared material, made at the first read (a new one if there is none).
        public PhysicMaterial material
        {
            get
            {
                if (m_material_instanced && m_shared_material != null) return m_shared_material;
                PhysicMaterial copy = m_shared_material != null ? Object.Instantiate(m_shared_material) : new PhysicMaterial();
                copy.name = (m_shared_material != null ? m_shared_material.name : "Default") + " (Instance)";
                m_shared_material = copy;
                m_material_instanced = true;
                return copy;
            }
            set { sharedMaterial = value; }
        }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        public Bounds bounds
        {
            get
            {
                if (transform == null || !m_enabled) return new Bounds();
                Vector3 s = Vector3.Scale(LocalSize, transform.lossyScale);
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        /// <summary>
        /// Both methods return a point on the axis-aligned world bounds, unlike Unity, which
        /// returns the closest point on the collider's actual shape (a sphere, a capsule or a
        /// convex mesh), so for a sphere the result here can be a box corner outside it.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return HitBy(ray.origin, ray.direction, maxDistance, out hitInfo); }
        /// A ray against the collider's world bounds (slab test): the entry point, or the origin when it starts inside.
        internal bool HitBy(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Bounds b = bounds;
            if (!m_enabled || transform == null) return false;
            direction = direction.normalized;
            float near = 0f, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = direction[axis], min = b.min[axis], max = b.max[axis];
                if (Mathf.Abs(d) < 1e-8f) { if (o < min || o > max) return false; continue; }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            // The normal is always the reverse of the ray, unlike Unity, which gives the surface
            // normal at the hit. A ray starting inside the box hits here at distance 0, while
            // Unity's raycasts do not detect colliders that contain the origin.
            hit = new RaycastHit { point = origin + direction * near, distance = near, normal = -direction, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// 0 = X, 1 = Y, 2 = Z.
        public int direction { get; set; } = 1;
        internal override Vector3 LocalSize
        {
            get
            {
                float d = radius * 2f, h = Mathf.Max(height, d);
                return direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
            }
        }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public enum MeshColliderCookingOptions { None = 0, InflateConvexMesh = 1, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8 }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public bool inflateMesh { get; set; }
        public float skinWidth { get; set; } = 0.01f;
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices;
        internal override Vector3 LocalSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; } }
        internal override Vector3 LocalCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
    }

    public class Rigidbody : Component
    {
        private Vector3 m_velocity, m_angular_velocity;
        private bool m_sleeping;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform != null ? transform.TransformPoint(centerOfMass) : centerOfMass; } }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; m_sleeping = false; } }
        public Vector3 angularVelocity { get { return m_angular_velocity; } set { m_angular_velocity = Vector3.ClampMagnitude(value, maxAngularVelocity); m_sleeping = false; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// The transform moves at once here, unlike Unity, which moves a kinematic body at the next
        /// physics step and can interpolate the move.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public bool IsSleeping() { return m_sleeping; }
        public void Sleep() { m_sleeping = true; m_velocity = Vector3.zero; m_angular_velocity = Vector3.zero; }
        public void WakeUp() { m_sleeping = false; }
        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }
        public void ResetInertiaTensor() { inertiaTensor = Vector3.one; }

        /// The change of velocity that a force gives in one physics step (Unity's ForceMode rules).
        private Vector3 Change(Vector3 force, ForceMode mode, float per_unit_mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return force / per_unit_mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / per_unit_mass;
                default: return force;
            }
        }
        private Vector3 Frozen(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            if ((constraints & x) != 0) v.x = 0f;
            if ((constraints & y) != 0) v.y = 0f;
            if ((constraints & z) != 0) v.z = 0f;
            return v;
        }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Unlike Unity, the velocity changes as soon as the force is added, rather than at the
            // next physics step. Kinematic bodies are skipped, as in Unity.
            if (isKinematic) return;
            m_velocity += Frozen(Change(force, mode, mass > 0f ? mass : 1f), RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            m_sleeping = false;
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddRelativeForce(float x, float y, float z) { AddRelativeForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode) { AddRelativeForce(new Vector3(x, y, z), mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            Vector3 inertia = inertiaTensor;
            Vector3 change = Change(torque, mode, 1f);
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
                change = new Vector3(inertia.x != 0f ? change.x / inertia.x : 0f, inertia.y != 0f ? change.y / inertia.y : 0f, inertia.z != 0f ? change.z / inertia.z : 0f);
            angularVelocity = m_angular_velocity + Frozen(change, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
        }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
        public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddRelativeTorque(Vector3 torque) { AddRelativeTorque(torque, ForceMode.Force); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
        public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode) { AddRelativeTorque(new Vector3(x, y, z), mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
        /// The force falls off linearly with the distance (none beyond the radius, when the radius is not 0).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = worldCenterOfMass - from;
            float distance = dir.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 0f ? dir / distance : Vector3.up) * explosionForce * scale, mode);
        }
        public Vector3 GetPointVelocity(Vector3 worldPoint) { return m_velocity + Vector3.Cross(m_angular_velocity, worldPoint - worldCenterOfMass); }
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) { return GetPointVelocity(transform.TransformPoint(relativePoint)); }
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Collider c = GetComponent<Collider>();
            return c != null ? c.ClosestPointOnBounds(position) : this.position;
        }
        /// <summary>
        /// Mass is left unchanged here, unlike Unity, which sets the mass from this density and the
        /// volume of the attached colliders.
        /// </summary>
        public void SetDensity(float density) { }
        /// <summary>
        /// Every sweep misses here, unlike Unity, which sweeps the attached colliders through the
        /// scene.
        /// </summary>
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
        public RaycastHit[] SweepTestAll(Vector3 direction) { return new RaycastHit[0]; }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
        internal float m_Separation;
        /// Stand-in extra: a contact a test can give to a Collision.
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            m_Point = point; m_Normal = normal; m_This = thisCollider; m_Other = otherCollider; m_Separation = separation;
        }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_This; } }
        public Collider otherCollider { get { return m_Other; } }
        public float separation { get { return m_Separation; } }
    }

    /// What OnCollisionEnter/Stay/Exit receive. Nothing collides here, so only a test makes one (the stand-in
    /// constructor with the other collider) and sends it with Engine/SendMessage.
    public class Collision
    {
        private readonly Collider m_collider;
        private readonly ContactPoint[] m_contacts;

        public Collision() : this(null, null, Vector3.zero, Vector3.zero) { }
        /// Stand-in extra: the collision of this object with `other`.
        public Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity, Vector3 impulse)
        {
            m_collider = other;
            m_contacts = contacts ?? new ContactPoint[0];
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
        }
        public Collider collider { get { return m_collider; } }
        public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : (m_collider != null ? m_collider.transform : null); } }
        public GameObject gameObject { get { return m_collider != null ? m_collider.gameObject : null; } }
        public Vector3 relativeVelocity { get; private set; }
        public Vector3 impulse { get; private set; }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_contacts.Clone(); } }
        public int contactCount { get { return m_contacts.Length; } }
        public ContactPoint GetContact(int index) { return m_contacts[index]; }
        public int GetContacts(ContactPoint[] contacts)
        {
            int n = Math.Min(contacts.Length, m_contacts.Length);
            Array.Copy(m_contacts, contacts, n);
            return n;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        /// <summary>
        /// This is always -1 here, which Unity gives only for non-mesh colliders; Unity returns the
        /// hit triangle for a MeshCollider.
        /// </summary>
        public int triangleIndex { get { return -1; } }
        public Vector2 textureCoord { get { return Vector2.zero; } }
        public Vector2 textureCoord2 { get { return Vector2.zero; } }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : (collider != null ? collider.transform : null); } }
    }

    public struct LayerMask
    {
        private int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        /// <summary>
        /// Only these built-in names are known, unlike Unity, which also names the layers set in
        /// the project, so NameToLayer gives -1 and GetMask sets no bit for any other layer.
        /// </summary>
        private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Length ? s_names[layer] : ""; }
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        private static readonly HashSet<(int, int)> s_ignored_layers = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static int defaultSolverIterations { get; set; } = 6;
        public static int defaultSolverVelocityIterations { get; set; } = 1;
        public static int solverIterationCount { get { return defaultSolverIterations; } set { defaultSolverIterations = value; } }
        public static float bounceThreshold { get; set; } = 2f;
        public static float sleepThreshold { get; set; } = 0.005f;
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static float maxAngularVelocity { get; set; } = 7f;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; } = true;

        /// <summary>
        /// The step is ignored and nothing moves, unlike Unity, which advances the simulation by
        /// this step.
        /// </summary>
        public static void Simulate(float step) { }
        public static void SyncTransforms() { }
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) s_ignored_layers.Add(key); else s_ignored_layers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignored_layers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }

        /// The enabled colliders of active scene objects whose transform.position is within the radius.
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers, QueryTriggerInteraction.UseGlobal); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            // Only the transform's position is tested here, unlike Unity, which tests the
            // collider's shape against the sphere, so a large collider whose position lies outside
            // the radius is missed.
            return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
                .Where(c => c.enabled && (triggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => (c.transform.position - position).sqrMagnitude <= radius * radius)
                .ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results) { return OverlapSphereNonAlloc(position, radius, results, AllLayers, QueryTriggerInteraction.UseGlobal); }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask) { return OverlapSphereNonAlloc(position, radius, results, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask, queryTriggerInteraction);
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }
        public static bool CheckSphere(Vector3 position, float radius) { return OverlapSphere(position, radius).Length > 0; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }

        // ---- rays: the enabled colliders' world bounds (boxes), nearest first ----
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>())
            {
                if (!c.enabled || (!triggers && c.isTrigger) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.HitBy(origin, direction, maxDistance, out RaycastHit hit)) hits.Add(hit);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return RaycastAll(origin, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return RaycastAll(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out _, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(origin, direction, out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Raycast(origin, direction, out _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Ray ray) { return Raycast(ray.origin, ray.direction); }
        public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray.origin, ray.direction, maxDistance); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results) { return RaycastNonAlloc(ray, results, Mathf.Infinity, DefaultRaycastLayers); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance) { return RaycastNonAlloc(ray, results, maxDistance, DefaultRaycastLayers); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }
        /// <summary>
        /// Every linecast misses here, unlike Unity, which reports any collider between the two
        /// points.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
    }
}
