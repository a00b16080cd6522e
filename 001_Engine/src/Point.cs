/*
 * An integer 2D coordinate value type with equality, hashing, arithmetic operators, and parsing
 * from text in the form "x, y".
 */
using System;

namespace Engine {
    [Serializable]
    public struct Point : IEquatable<Point> {
        public int X, Y;

        public Point(int x, int y) {
            this.X = x;
            this.Y = y;
        }

        public bool Equals(Point other) {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            // A boxed Point compares by value, while any other type, or null, is unequal.
            return obj is Point && Equals((Point)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Multiplying X by 397 before the XOR keeps (1, 2) and (2, 1) apart: 397 ^ 2 =
                // 399, but 794 ^ 1 = 795. Unchecked lets large coordinates wrap instead of
                // throwing.
                return (X * 397) ^ Y;
            }
        }

        public override string ToString() {
            return "Point(" + X + ", " + Y + ")";
        }

        public static Point Parse(string s) {
            // Splits on the comma, and int.Parse accepts surrounding spaces by default, so "3, -4"
            // gives Point(3, -4). A missing or extra comma throws ArgumentException, and a
            // non-number throws FormatException.
            string[] vals = s.Split(',');
            if (vals.Length != 2) {
                throw new ArgumentException("Expected string in the format '0, 0'");
            }

            int X = int.Parse(vals[0]);
            int Y = int.Parse(vals[1]);
            return new Point(X, Y);
        }

        public static bool operator ==(Point left, Point right) {
            return left.Equals(right);
        }

        public static bool operator !=(Point left, Point right) {
            return !left.Equals(right);
        }

        public static Point operator +(Point left, Point right) {
            return new Point(left.X + right.X, left.Y + right.Y);
        }

        public static Point operator -(Point left, Point right) {
            return new Point(left.X - right.X, left.Y - right.Y);
        }

        /// <summary>
        /// Scaling is defined for either operand order, so both p * 2 and 2 * p compile.
        /// </summary>
        public static Point operator *(Point point, int scalar) {
            return new Point(point.X * scalar, point.Y * scalar);
        }

        public static Point operator *(int scalar, Point point) {
            return new Point(point.X * scalar, point.Y * scalar);
        }
    }
}
