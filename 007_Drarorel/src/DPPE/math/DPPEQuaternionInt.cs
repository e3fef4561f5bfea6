/*
 * Represents a rotation quaternion as four ints in fixed point, where 1000 stands for 1, so the
 * identity is w = 1000. AngleAxis fills a new instance through FromEuler from an axis and an angle
 * in thousandths of a degree, and the * operator rotates a Vector3Int with it. Multiply, Add, Sub,
 * Conjugate and Normalize change the instance in place, so every holder of the same reference sees
 * the result.
 */
using System;

namespace Drarorel.DPPE.math
{
    public class DPPEQuaternionInt
    {
        public int x;
        public int y;
        public int z;
        public int w;

        /// <summary>
        /// Creates a new quaternion associated with a rotation about an axis.
        /// </summary>
        /// <param name="angle">Angle in thousandths of a degree.</param>
        public static DPPEQuaternionInt AngleAxis(int angle, Vector3Int axis)
        {
            var result = new DPPEQuaternionInt();
            result.FromEuler(axis.X, axis.Y, axis.Z, angle);
            return result;
        }

        /// <summary>
        /// Uses the rotation-matrix form of a unit quaternion. The doubled products of scale-1000
        /// components are at scale 10^6, so v = 10^6 stands for 1, and each sum is divided by v to
        /// return to vector units. For the identity (w = 1000, others 0), x = 10^6·X / 10^6 = X.
        /// </summary>
        public static Vector3Int operator *(DPPEQuaternionInt rotation, Vector3Int vector)
        {
            long qx2 = rotation.x * 2;
            long qy2 = rotation.y * 2;
            long qz2 = rotation.z * 2;
            long qxq2 = rotation.x * qx2;
            long qyq2 = rotation.y * qy2;
            long qzq2 = rotation.z * qz2;
            long qxqy = rotation.x * qy2;
            long qxqz = rotation.x * qz2;
            long qyqz = rotation.y * qz2;
            long qxqw = rotation.w * qx2;
            long qyqw = rotation.w * qy2;
            long qzqw = rotation.w * qz2;

            int v = 1000000;
            long x = ((v - (qyq2 + qzq2))*vector.X + (qxqy - qzqw)*vector.Y + (qxqz + qyqw)*vector.Z);
            long y = ((qxqy + qzqw)*vector.X + (v - (qxq2 + qzq2))*vector.Y + (qyqz - qxqw)*vector.Z);
            long z = ((qxqz - qyqw)*vector.X + (qyqz + qxqw)*vector.Y + (v - (qxq2 + qyq2))*vector.Z);
            return new Vector3Int((int)(x/v), (int)(y/v), (int)(z/v));
        }


        /// <summary>
        /// Starts as the identity rotation: w = 1000, and x, y and z stay 0.
        /// </summary>
        public DPPEQuaternionInt()
        {
            w = 1000;
        }

        public DPPEQuaternionInt(int w = 1000, int x = 0, int y = 0, int z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public void Conjugate()
        {
            x = -x;
            y = -y;
            z = -z;
        }

        /// <summary>
        /// Products of two scale-1000 components are at scale 10^6, so dividing by 1000 returns a
        /// scale-1000 result. The identity dotted with itself gives 1000·1000 / 1000 = 1000.
        /// </summary>
        public int Dot(DPPEQuaternionInt q)
        {
            return ((x*q.x + y*q.y + z*q.z + w*q.w) / 1000);
        }

        /// <summary>
        /// Hamilton product. Dividing by 1000 keeps the result at scale 1000.
        /// </summary>
        public void Multiply(DPPEQuaternionInt q)
        {
            // All four products need the original x, y, z and w, so they are kept in locals before
            // any field is overwritten.
            var newX = w * q.x + x * q.w + y * q.z - z * q.y;
            var newY = w * q.y - x * q.z + y * q.w + z * q.x;
            var newZ = w * q.z + x * q.y - y * q.x + z * q.w;
            var newW = w * q.w - x * q.x - y * q.y - z * q.z;

            x = newX / 1000;
            y = newY / 1000;
            z = newZ / 1000;
            w = newW / 1000;
        }

        /// <summary>
        /// No division follows, so the scale becomes 1000·i. Doubling an identity gives w = 2000.
        /// </summary>
        public void Multiply(int i)
        {
            x *= i;
            y *= i;
            z *= i;
            w *= i;
        }

        public void Sub(DPPEQuaternionInt q)
        {
            x -= q.x;
            y -= q.y;
            z -= q.z;
            w -= q.w;
        }

        public void Add(DPPEQuaternionInt q)
        {
            x += q.x;
            y += q.y;
            z += q.z;
            w += q.w;
        }

        public int GetLength()
        {
            return IntExtensions.ISqrt(x*x + y*y + z*z + w*w);
        }

        /// <summary>
        /// A zero length resets the quaternion to the identity instead of dividing by zero.
        /// Otherwise each component is rescaled by 1000 / length; for example, w = 2000 with length
        /// 2000 gives w = 2000·1000 / 2000 = 1000.
        /// </summary>
        public void Normalize()
        {
            var len = GetLength();
            if (Math.Abs(len) < 1)
            {
                x = y = z = 0;
                w = 1000;
            }
            else
            {
                x = x * 1000 / len;
                y = y * 1000 / len;
                z = z * 1000 / len;
                w = w * 1000 / len;
            }
        }
        
        public void FromQuaternion(DPPEQuaternionInt q)
        {
            x = q.x;
            y = q.y;
            z = q.z;
            w = q.w;
        }
        
        /// <summary>
        /// Expects the axis at scale 1000 and the angle in thousandths of a degree. The half-angle
        /// drops the remainder for odd angles. For example, angle 90000 with axis (0, 0, 1000)
        /// gives z = sin45·1000 and w = cos45·1000, each about 707.
        /// </summary>
        public void FromEuler(int ax, int ay, int az, int angle)
        {
            var scaledSinA = DPPETrig.GetSinScaled(angle / 2);
            
            // The axis is not normalized here, so an axis whose length differs from 1000 gives a
            // quaternion whose length also differs from 1000.
            x = ax * scaledSinA / 1000;
            y = ay * scaledSinA / 1000;
            z = az * scaledSinA / 1000;
            w = DPPETrig.GetCosScaled(angle / 2);
        }
    }
}
