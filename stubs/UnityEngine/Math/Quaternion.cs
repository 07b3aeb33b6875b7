// Stand-in for UnityEngine.Quaternion (Unity engine replacement for running the game outside Unity).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return x;
                    case 1:
                        return y;
                    case 2:
                        return z;
                    case 3:
                        return w;
                    default:
                        throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        x = value;
                        break;
                    case 1:
                        y = value;
                        break;
                    case 2:
                        z = value;
                        break;
                    case 3:
                        w = value;
                        break;
                    default:
                        throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0F, 0F, 0F, 1F); }
        }

        public Vector3 eulerAngles
        {
            get { return ToEulerDegrees(this); }
            set { this = Euler(value); }
        }

        public void SetLookRotation(Vector3 view)
        {
            this = LookRotation(view, Vector3.up);
        }

        public void SetLookRotation(Vector3 view, Vector3 up)
        {
            this = LookRotation(view, up);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        private static bool IsEqualUsingDot(float dot)
        {
            return dot > 1.0f - kEpsilon;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double mag = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (mag < 0.000001)
            {
                return identity;
            }
            double half = angle * (Math.PI / 180.0) * 0.5;
            double s = Math.Sin(half) / mag;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            const double halfDeg2Rad = Math.PI / 360.0;
            double hx = x * halfDeg2Rad;
            double hy = y * halfDeg2Rad;
            double hz = z * halfDeg2Rad;
            double sx = Math.Sin(hx);
            double cx = Math.Cos(hx);
            double sy = Math.Sin(hy);
            double cy = Math.Cos(hy);
            double sz = Math.Sin(hz);
            double cz = Math.Cos(hz);
            double qx = cy * sx * cz + sy * cx * sz;
            double qy = sy * cx * cz - cy * sx * sz;
            double qz = cy * cx * sz - sy * sx * cz;
            double qw = cy * cx * cz + sy * sx * sz;
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double qx = q.x;
            double qy = q.y;
            double qz = q.z;
            double qw = q.w;
            double norm = qx * qx + qy * qy + qz * qz + qw * qw;
            if (norm < 1e-30)
            {
                return Vector3.zero;
            }
            double s = 2.0 / norm;
            double xx = qx * qx * s;
            double yy = qy * qy * s;
            double zz = qz * qz * s;
            double xy = qx * qy * s;
            double xz = qx * qz * s;
            double yz = qy * qz * s;
            double wx = qw * qx * s;
            double wy = qw * qy * s;
            double wz = qw * qz * s;
            double m00 = 1.0 - (yy + zz);
            double m01 = xy - wz;
            double m02 = xz + wy;
            double m10 = xy + wz;
            double m11 = 1.0 - (xx + zz);
            double m12 = yz - wx;
            double m22 = 1.0 - (xx + yy);
            double ex;
            double ey;
            double ez;
            if (m12 < 0.999999)
            {
                if (m12 > -0.999999)
                {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    ex = Math.PI * 0.5;
                    ey = Math.Atan2(m01, m00);
                    ez = 0.0;
                }
            }
            else
            {
                ex = -Math.PI * 0.5;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            return new Vector3(MakePositiveDegrees(ex), MakePositiveDegrees(ey), MakePositiveDegrees(ez));
        }

        private static float MakePositiveDegrees(double radians)
        {
            const double negativeFlip = -0.0001;
            const double positiveFlip = Math.PI * 2.0 - 0.0001;
            if (radians < negativeFlip)
            {
                radians += Math.PI * 2.0;
            }
            else if (radians > positiveFlip)
            {
                radians -= Math.PI * 2.0;
            }
            return (float)(radians * (180.0 / Math.PI));
        }

        internal static Quaternion FromRotationMatrix(
            double m00, double m01, double m02,
            double m10, double m11, double m12,
            double m20, double m21, double m22)
        {
            double[,] m = new double[,] { { m00, m01, m02 }, { m10, m11, m12 }, { m20, m21, m22 } };
            double[] q = new double[3];
            double qw;
            double trace = m00 + m11 + m22;
            if (trace > 0.0)
            {
                double root = Math.Sqrt(trace + 1.0);
                qw = 0.5 * root;
                root = 0.5 / root;
                q[0] = (m21 - m12) * root;
                q[1] = (m02 - m20) * root;
                q[2] = (m10 - m01) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m11 > m00)
                {
                    i = 1;
                }
                if (m22 > m[i, i])
                {
                    i = 2;
                }
                int j = next[i];
                int k = next[j];
                double root = Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0);
                q[i] = 0.5 * root;
                root = 0.5 / root;
                qw = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            double len = Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + qw * qw);
            if (len < 1e-30)
            {
                return identity;
            }
            return new Quaternion((float)(q[0] / len), (float)(q[1] / len), (float)(q[2] / len), (float)(qw / len));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            double fx = fromDirection.x;
            double fy = fromDirection.y;
            double fz = fromDirection.z;
            double tx = toDirection.x;
            double ty = toDirection.y;
            double tz = toDirection.z;
            double fm = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            double tm = Math.Sqrt(tx * tx + ty * ty + tz * tz);
            if (fm < 1e-6 || tm < 1e-6)
            {
                return identity;
            }
            fx /= fm;
            fy /= fm;
            fz /= fm;
            tx /= tm;
            ty /= tm;
            tz /= tm;
            double d = fx * tx + fy * ty + fz * tz;
            if (d >= 1.0 - 1e-6)
            {
                return identity;
            }
            if (d <= -1.0 + 1e-6)
            {
                double ax = 0.0;
                double ay = -fz;
                double az = fy;
                if (ay * ay + az * az < 1e-6)
                {
                    ax = fz;
                    ay = 0.0;
                    az = -fx;
                }
                double am = Math.Sqrt(ax * ax + ay * ay + az * az);
                return new Quaternion((float)(ax / am), (float)(ay / am), (float)(az / am), 0F);
            }
            double cx = fy * tz - fz * ty;
            double cy = fz * tx - fx * tz;
            double cz = fx * ty - fy * tx;
            double s = Math.Sqrt((1.0 + d) * 2.0);
            double inv = 1.0 / s;
            return new Quaternion((float)(cx * inv), (float)(cy * inv), (float)(cz * inv), (float)(s * 0.5));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double zx = forward.x;
            double zy = forward.y;
            double zz = forward.z;
            double mag = Math.Sqrt(zx * zx + zy * zy + zz * zz);
            // A zero-length forward vector silently gives identity here; Unity also returns
            // identity but logs that the look rotation viewing vector is zero.
            if (mag < Vector3.kEpsilon)
            {
                return identity;
            }
            zx /= mag;
            zy /= mag;
            zz /= mag;
            double ux = upwards.x;
            double uy = upwards.y;
            double uz = upwards.z;
            double xx = uy * zz - uz * zy;
            double xy = uz * zx - ux * zz;
            double xz = ux * zy - uy * zx;
            double xmag = Math.Sqrt(xx * xx + xy * xy + xz * xz);
            if (xmag < Vector3.kEpsilon)
            {
                return FromToRotation(Vector3.forward, forward);
            }
            xx /= xmag;
            xy /= xmag;
            xz /= xmag;
            double yx = zy * xz - zz * xy;
            double yy = zz * xx - zx * xz;
            double yz = zx * xy - zy * xx;
            return FromRotationMatrix(
                xx, yx, zx,
                xy, yy, zy,
                xz, yz, zz);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            double bx = b.x;
            double by = b.y;
            double bz = b.z;
            double bw = b.w;
            if (dot < 0.0)
            {
                dot = -dot;
                bx = -bx;
                by = -by;
                bz = -bz;
                bw = -bw;
            }
            double ka;
            double kb;
            if (dot < 0.95)
            {
                double angle = Math.Acos(dot);
                double sinInv = 1.0 / Math.Sin(angle);
                ka = Math.Sin(angle * (1.0 - t)) * sinInv;
                kb = Math.Sin(angle * t) * sinInv;
            }
            else
            {
                ka = 1.0 - t;
                kb = t;
            }
            double rx = a.x * ka + bx * kb;
            double ry = a.y * ka + by * kb;
            double rz = a.z * ka + bz * kb;
            double rw = a.w * ka + bw * kb;
            double len = Math.Sqrt(rx * rx + ry * ry + rz * rz + rw * rw);
            if (len < 1e-30)
            {
                return identity;
            }
            return new Quaternion((float)(rx / len), (float)(ry / len), (float)(rz / len), (float)(rw / len));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F;
            float y = rotation.y * 2F;
            float z = rotation.z * 2F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;
            Vector3 res;
            res.x = (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z;
            return res;
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return IsEqualUsingDot(Dot(lhs, rhs));
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion))
            {
                return false;
            }
            return Equals((Quaternion)other);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString("F1");
        }

        public string ToString(string format)
        {
            return string.Format("({0}, {1}, {2}, {3})", Mathf.FormatFloat(x, format), Mathf.FormatFloat(y, format), Mathf.FormatFloat(z, format), Mathf.FormatFloat(w, format));
        }
    }
}
