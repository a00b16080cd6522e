/*
 * A float 2D point that also serves as its own equality comparer, matching two points by exact x
 * and y values.
 */
using System.Collections.Generic;

namespace Engine {
    public class Point2 : IEqualityComparer<Point2> {
        public Point2() {
        }

        public Point2(float newX, float newY) {
            x = newX;
            y = newY;
        }

        public float x { get; set; }
        public float y { get; set; }

        public bool Equals(Point2 a, Point2 b) {
            return a.x == b.x && a.y == b.y;
        }

        public int GetHashCode(Point2 obj) {
            return obj.GetHashCode();
        }

        public override int GetHashCode() {
            // Equal coordinates produce equal text, such as "1.5_2", and therefore equal hashes.
            return (x.ToString() + "_" + y.ToString()).GetHashCode();
        }
    }
}
