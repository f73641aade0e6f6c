// Stand-in for UnityEngine.Physics2D (Unity engine): every collider acts as a trigger. Each frame's
// physics step sends OnTriggerEnter2D(other) to both objects of each pair of enabled colliders on
// active objects that overlaps now but did not at the previous step, skipping a receiver that has
// gone inactive since; Raycast finds the nearest enabled collider along a ray. Nothing moves or
// bounces: the scripts move their objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        // Unity's default mask: every layer but Ignore Raycast (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        // The pairs that overlapped at the previous step.
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Clears the remembered contacts (called by Engine.Reset).
        internal static void ResetState()
        {
            touching = new HashSet<(Collider2D, Collider2D)>();
        }

        // The physics step of the frame loop (called by Engine.Step).
        internal static void Step()
        {
            List<Collider2D> colliders = EnabledColliders();
            List<Shape2D> shapes = new List<Shape2D>();
            foreach (Collider2D collider in colliders)
            {
                shapes.Add(collider.WorldShape());
            }

            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Colliders on one object do not touch each other.
                    if (a.gameObject == b.gameObject || !Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            touching = now;

            // Sent after every pair is found, as Unity reports contacts after its step. An earlier
            // callback may have deactivated an object or disabled a collider: that one gets no more
            // messages this step, while the other of its pair still gets its own.
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                SendEnter(a, b);
                SendEnter(b, a);
            }
        }

        private static void SendEnter(Collider2D receiver, Collider2D other)
        {
            if (receiver != null && other != null && receiver.enabled && receiver.gameObject.activeInHierarchy)
            {
                Engine.Send(receiver, "OnTriggerEnter2D", other);
            }
        }

        // The nearest enabled collider on a layer in layerMask that the ray from origin along
        // direction meets within distance (a ray starting inside a collider hits it at once).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 unit = direction.normalized;
            RaycastHit2D nearest = new RaycastHit2D();
            float best = float.PositiveInfinity;
            if (unit.sqrMagnitude == 0f)
            {
                return nearest;
            }
            foreach (Collider2D collider in EnabledColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t;
                if (Cast(collider.WorldShape(), origin, unit, out t) && t <= distance && t < best)
                {
                    best = t;
                    nearest = new RaycastHit2D(collider);
                }
            }
            return nearest;
        }

        private static List<Collider2D> EnabledColliders()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D collider in Engine.Live<Collider2D>())
            {
                if (collider.enabled)
                {
                    colliders.Add(collider);
                }
            }
            return colliders;
        }

        private static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.isCircle && b.isCircle)
            {
                float reach = a.radius + b.radius;
                return (a.center - b.center).sqrMagnitude <= reach * reach;
            }
            if (a.isCircle)
            {
                return CircleBox(a, b);
            }
            if (b.isCircle)
            {
                return CircleBox(b, a);
            }
            return BoxBox(a, b);
        }

        // The point of the box nearest the circle's centre lies within the radius.
        private static bool CircleBox(Shape2D circle, Shape2D box)
        {
            Vector2 local = box.ToLocal(circle.center);
            Vector2 nearest = new Vector2(
                Math.Max(-box.halfSize.x, Math.Min(box.halfSize.x, local.x)),
                Math.Max(-box.halfSize.y, Math.Min(box.halfSize.y, local.y)));
            return (local - nearest).sqrMagnitude <= circle.radius * circle.radius;
        }

        // Separating axes: the boxes overlap unless their shadows part on one of the four edge axes.
        private static bool BoxBox(Shape2D a, Shape2D b)
        {
            Vector2 between = b.center - a.center;
            Vector2[] axes = { a.axisX, a.axisY, b.axisX, b.axisY };
            foreach (Vector2 axis in axes)
            {
                float reach = Shadow(a, axis) + Shadow(b, axis);
                if (Math.Abs(Vector2.Dot(between, axis)) > reach)
                {
                    return false;
                }
            }
            return true;
        }

        // Half the length of the box's projection onto the axis.
        private static float Shadow(Shape2D box, Vector2 axis)
        {
            return box.halfSize.x * Math.Abs(Vector2.Dot(box.axisX, axis))
                + box.halfSize.y * Math.Abs(Vector2.Dot(box.axisY, axis));
        }

        // The distance t >= 0 along the unit direction at which the ray first meets the shape.
        private static bool Cast(Shape2D shape, Vector2 origin, Vector2 unit, out float t)
        {
            t = 0f;
            if (shape.isCircle)
            {
                Vector2 m = origin - shape.center;
                float c = m.sqrMagnitude - shape.radius * shape.radius;
                if (c <= 0f)
                {
                    return true;
                }
                float b = Vector2.Dot(m, unit);
                float discriminant = b * b - c;
                if (b > 0f || discriminant < 0f)
                {
                    return false;
                }
                t = -b - (float)Math.Sqrt(discriminant);
                return true;
            }

            // Slabs in the box's own frame.
            Vector2 o = shape.ToLocal(origin);
            Vector2 d = new Vector2(Vector2.Dot(unit, shape.axisX), Vector2.Dot(unit, shape.axisY));
            float enter = 0f;
            float exit = float.PositiveInfinity;
            if (!Slab(o.x, d.x, shape.halfSize.x, ref enter, ref exit) || !Slab(o.y, d.y, shape.halfSize.y, ref enter, ref exit))
            {
                return false;
            }
            t = enter;
            return true;
        }

        private static bool Slab(float origin, float direction, float half, ref float enter, ref float exit)
        {
            if (Math.Abs(direction) < 1e-8f)
            {
                return Math.Abs(origin) <= half;
            }
            float t1 = (-half - origin) / direction;
            float t2 = (half - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
