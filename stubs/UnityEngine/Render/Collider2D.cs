// Stand-in for UnityEngine.Collider2D (Unity engine): the base of the 2D shapes. Every collider acts
// as a trigger here (see Physics2D); the shape in world space comes from the subclass.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        // The collider's shape placed by its transform; a bare Collider2D is a point.
        internal virtual Shape2D WorldShape()
        {
            return Shape2D.Circle(transform.position, 0f);
        }
    }

    // A circle (center, radius) or a box (center, half size along its own x and y axes) in world
    // space, as Physics2D tests them.
    internal struct Shape2D
    {
        public bool isCircle;
        public Vector2 center;
        public float radius;
        public Vector2 halfSize;
        public Vector2 axisX;
        public Vector2 axisY;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Shape2D shape = new Shape2D();
            shape.isCircle = true;
            shape.center = center;
            shape.radius = radius;
            return shape;
        }

        public static Shape2D Box(Vector2 center, Vector2 halfSize, Vector2 axisX)
        {
            Shape2D shape = new Shape2D();
            shape.center = center;
            shape.halfSize = halfSize;
            shape.axisX = axisX;
            shape.axisY = new Vector2(-axisX.y, axisX.x);
            return shape;
        }

        // A point in the box's own frame (box shapes only).
        public Vector2 ToLocal(Vector2 point)
        {
            Vector2 d = point - center;
            return new Vector2(Vector2.Dot(d, axisX), Vector2.Dot(d, axisY));
        }
    }
}
