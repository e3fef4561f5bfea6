using System;
using System.Linq;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.collisions;

namespace Drarorel.DPPE.math
{
    /// <summary>
    /// Набор функций для целочисленной и детерминированной физики. 
    /// </summary>
    public static class DPPEPhysics
    {
        /// <summary>
        /// Функция вычисляет пересечение луча и капсулы.
        /// В капсулу инкапсулируется линейный коллайдер(который базовый для любого коллайдера).
        /// </summary>
        public static DPPECollision IntersectRayCapsule(Vector2Int rayStart, Vector2Int rayEnd, DPPELineCollider capsule, int radius)
        {
            // tolerance чтобы не возникало ложных коллизий.
            const int SAFE_DISTANCE_TOLERANCE = 10;

            // Signed distances of both ray ends from the line. The sign tells which side of the
            // line each end lies on.
            var dist1 = capsule.GetDistTo(rayStart);
            var dist2 = capsule.GetDistTo(rayEnd);

            // Rejects the ray only when both ends are more than radius plus tolerance away on the
            // same side. A ray that crosses the line is always tested further.
            if (dist1 > radius + SAFE_DISTANCE_TOLERANCE &&
                dist2 > radius + SAFE_DISTANCE_TOLERANCE || dist2 < -radius - SAFE_DISTANCE_TOLERANCE &&
                                                          dist1 < -radius - SAFE_DISTANCE_TOLERANCE)
            {
                return null;
            }

            // смещаем линию на радиус сферы.
            var copyCapsuleP1 = capsule.P1 + radius * capsule.Normal / 1000;
            var copyCapsuleP2 = capsule.P2 + radius * capsule.Normal / 1000;

            // The shifted segment handles hits on the flat side, and the spheres at P1 and P2
            // handle the rounded ends. The earliest Time among the three wins.
            DPPECollision rayCollision = IntersectRayRay(rayStart, rayEnd, copyCapsuleP1, copyCapsuleP2);
            DPPECollision collisionP1 = IntersectRaySphere(rayStart, rayEnd, capsule.P1, radius);
            DPPECollision collisionP2 = IntersectRaySphere(rayStart, rayEnd, capsule.P2, radius);

            DPPECollision result = null;

            if (rayCollision != null) result = rayCollision;

            if (collisionP1 != null)
            {
                if (result != null)
                {
                    // When times are equal, the earlier candidate is kept. The order therefore
                    // decides the result: the side first, then P1, then P2.
                    if(result.Time > collisionP1.Time)
                        result = collisionP1;
                }
                else
                {
                    result = collisionP1;
                }
            }

            if (collisionP2 != null)
            {
                if (result != null)
                {
                    if (result.Time > collisionP2.Time)
                        result = collisionP2;
                }
                else
                {
                    result = collisionP2;
                }
            }

            return result;
        }

        /// <summary>
        /// Функция вычисляет пересечение сферы и сферы.
        /// </summary>
        public static DPPECollision IntersectSphereSphere(Vector2Int sphere1Start, Vector2Int sphere1End, Vector2Int sphere2Start, Vector2Int sphere2End, int sphere1Radius, int sphere2Radius)
        {
            // Расстояние между поверхностями сфер.
            var distanceBetweenCenters = (sphere1Start - sphere2Start).Length;
            var sumRadius = sphere1Radius + sphere2Radius;

            // The distance is now measured between surfaces and is negative when the spheres
            // already overlap.
            distanceBetweenCenters -= sumRadius;

            // соответствующие скорости.
            var velocity1 = sphere1End - sphere1Start;
            var velocity2 = sphere2End - sphere2Start;
            // Их относительное перемещение.
            var relativeVelocity = velocity1 - velocity2;
            
            // Если расстояние между сферами больше их относительного перемещения, пересечения нет.
            if (distanceBetweenCenters > 0
                && relativeVelocity.LengthSquard < distanceBetweenCenters * distanceBetweenCenters)
            {
                return null;
            }

            int mr = relativeVelocity.Length;

            // Without relative motion there is no sweep direction, so a zero length returns null
            // even for spheres that already overlap.
            if (mr == 0) return null;

            // Единичный вектор вдоль относительной скорости.
            relativeVelocity = relativeVelocity * 1000 / mr;

            // Геометрический метод

            // Вектор от центра сферы 1 к центру сферы 2.
            var C = sphere2Start - sphere1Start;
            // Длина вектора проекции между вектором С и относительным перемещением. 
            var t = relativeVelocity * C / 1000L;

            if (t <= 0)
            {
                return null;
            }

            var lengthCSqr = C.LengthSquard;

            // By Pythagoras this is the squared closest distance between the centres along the
            // sweep. For example, C length 100 and t 80 give 10000 - 6400 = 3600, which is a
            // distance of 60.
            var lengthFSqr = lengthCSqr - t * t;

            // Длина F минимальное расстояние между центрами движущихся сфер.
            int sumRadiusSqr = sumRadius*sumRadius;

            // Если длина минимального расстояния между центрами сфер больше чем сумма радиусов, пересечения быть не может.
            if (lengthFSqr >= sumRadiusSqr)
            {
                return null;
            }

            var dt = sumRadiusSqr - lengthFSqr;

            if(dt < 0) return null;
            var longDt = IntExtensions.LSqrt(dt); ;
            // Distance travelled before the surfaces touch: t minus the half-chord sqrt(sumR² -
            // F²).
            var lengthOfIntersect = t - longDt;
            
            // The contact lies beyond this step's relative motion.
            if (mr < lengthOfIntersect)
            {
                return null;
            }

            // Точное время столкновения t = длина луча /  длина скорости.

            DPPECollision collision = new DPPECollision();
            // Time is computed as a fraction of the step in 1/1000000 units and then reduced to
            // 0..1000. For example, lengthOfIntersect 30 with mr 120 gives 250000, so Time is 250.
            // A negative length is clamped to zero when the spheres already overlap.
            var fast = (int) (Math.Max(lengthOfIntersect, 0) * 1000 * 1000 / mr);
            collision.Time = fast / 1000;
            
            // Точка на сфере 1, где произошло столкновение.
            var intersectOnPoint1 = sphere1Start + velocity1*(fast/1000) / 1000;
            // Точка на сфере 2, где произошло столкновение.
            var intersectOnPoint2 = sphere2Start + velocity2*(fast / 1000) / 1000;

            // Нормаль столкновения.
            var normal = intersectOnPoint2 - intersectOnPoint1;

            // Нормализуем её.
            var normalLength = normal.Length;
            // Centres that coincide at contact give no usable normal, so no collision is reported.
            if (normalLength != 0)
            {
                normal = normal * 1000 / normalLength;
                collision.Normal = normal;
            }
            else
            {
                return null;
            }
            
            // Точка коллизии.
            collision.ContactPoint = (intersectOnPoint1 + intersectOnPoint2) / 2;
            collision.Actor1ContactPosition = intersectOnPoint1;
            collision.Actor2ContactPosition = intersectOnPoint2;

            return collision;
        }

        /// <summary>
        /// Функция вычисляет пересечение луча и сферы.
        /// </summary>
        /// <param name="rayStart">Точка начала луча.</param>
        /// <param name="rayEnd">Точка конца луча.</param>
        /// <param name="sphereCenter">Координаты центра сферы.</param>
        /// <param name="radius">Радиус сферы.</param>
        /// <returns>
        /// Возвращает точку пересечения луча со сферой. Точку пересечения и нормаль.
        /// </returns>
        public static DPPECollision IntersectRaySphere(Vector2Int rayStart, Vector2Int rayEnd, Vector2Int sphereCenter, int radius)
        {
            // Solves |rayStart + s*(rayEnd - rayStart) - center|² = r² for s, with s scaled so
            // that 0..1000 covers the segment.
            Vector2Int P1P0 = rayEnd - rayStart;
            Vector2Int V = rayStart - sphereCenter;

            //если это точка , а не луч
            if (P1P0.X == 0 && P1P0.Y == 0) return null;
            //применяем решение квадратного уравнения
            long a = (P1P0 * P1P0); // Длина вектора P1P0 в квадрате. 
            long b = 2 * (V * P1P0);

            // cq is negative when rayStart lies inside the circle. In that case t1 is negative and
            // the exit point t2 is returned.
            int cq = V * V - radius*radius;
            
            long d = b * b - 4L * a * cq;

            // если дискриминант < 0
            if (d < 0) { return null; }
            d = IntExtensions.LSqrt(d);

            // вычисляем t1
            int t1 = (int)((-b - d) * 1000L / (2 * a));
            if (t1 >= 0 && t1 <= 1000)
            {
                DPPECollision collision = new DPPECollision();
                collision.Time = t1;
                P1P0 = P1P0*t1/1000;
                collision.ContactPoint = rayStart + P1P0;
                
                // The normal points from the centre out through the contact point, with length
                // 1000. A contact point equal to the centre would divide by zero, which can only
                // happen with radius 0.
                collision.Normal = collision.ContactPoint - sphereCenter;
                var normalLength = collision.Normal.Length;
                collision.Normal = collision.Normal*1000 / normalLength;
                
                return collision;
            }

            // иначе вычисляем  t2
            // если t2 в [0,1]
            int t2 = (int)((-b + d) * 1000L / (2 * a));
            if (t2 >= 0 && t2 <= 1000)
            {
                DPPECollision collision = new DPPECollision();
                collision.Time = t2;
                P1P0 = P1P0 * t2 / 1000;
                collision.ContactPoint = rayStart + P1P0;
                collision.Normal = collision.ContactPoint - sphereCenter;

                // Нормализуем его.
                var normalLength = collision.Normal.Length;
                collision.Normal = collision.Normal *1000/ normalLength;
                return collision;
            }
            // решения нет
            return null;
        }

        /// <summary>
        /// Функция проверяет есть ли пересечение у сферы и стены.
        /// </summary>
        public static bool IsIntersectRaySphere(DPPELineCollider wall, Vector2Int sphereCenter, int radius, int radiusSqr)
        {
            // Quick rejection by the distance to the infinite line before checking the segment
            // ends.
            var projectionLength = Math.Abs(wall.GetDistTo(sphereCenter));
            if (projectionLength > radius)
                return false;

            // The projection parameter is scaled so that 0..1000 spans P1..P2. Outside that range
            // the nearest point is an endpoint.
            var lineParam = wall.GetParamOfProjection(sphereCenter);
            if (lineParam < 0)
            {
                // Т.е. это сфера-точка 1.
                return (wall.P1 - sphereCenter).LengthSquard < radiusSqr;
            }
            else if (lineParam > 1000)
            {
                // Т.е. это сфера-точка 2.
                return (wall.P2 - sphereCenter).LengthSquard < radiusSqr;
            }

            // Т.е. сфера проецируется на линию.
            return true;
        }

        /// <summary>
        /// Reflects direction about a normal of length 1000: d - 2(d·n)n. For example, direction
        /// (10, -20) with normal (0, 1000) gives (10, 20).
        /// </summary>
        public static Vector2Int ReflectRay(Vector2Int direction, Vector2Int normal)
        {
            var dotNormal = direction * normal / 1000;
            return direction - 2 * dotNormal * normal/1000;
        }

        /// <summary>
        /// Функция вычисляет пересечение двух отрезков. 
        /// </summary>
        public static DPPECollision IntersectRayRay(Vector2Int LineA1, Vector2Int LineA2, Vector2Int LineB1, Vector2Int LineB2)
        {
            long ua;
                // Zero means the segments are parallel. Only an exactly vertical or exactly
                // horizontal overlap counts as a hit, and it is reported at Time 0, which is
                // LineA1.
                var denominator = (LineB2.Y - LineB1.Y)*(LineA2.X - LineA1.X) - (LineB2.X - LineB1.X)*(LineA2.Y - LineA1.Y);
                if (denominator == 0)
                {
                    //проверка на линии равны, направления равны x равны y равны
                    long minLineB1X = Math.Min(LineB1.X, LineB2.X);
                    long maxLineB1X = Math.Max(LineB1.X, LineB2.X);
                    long minLineB1Y = Math.Min(LineB1.Y, LineB2.Y);
                    long maxLineB1Y = Math.Max(LineB1.Y, LineB2.Y);

                    if ((LineB1.X == LineB2.X) && (LineA1.X == LineA2.X) && (LineA1.X == LineB1.X) && ((LineA1.Y >= minLineB1Y && LineA1.Y <= maxLineB1Y) || (LineA2.Y >= minLineB1Y && LineA2.Y <= maxLineB1Y)))
                    {
                        ua = 0;
                    }
                    else if ((LineB1.Y == LineB2.Y) && (LineA1.Y == LineA2.Y) && (LineA1.Y == LineB1.Y) && ((LineA1.X >= minLineB1X && LineA1.X <= maxLineB1X) || (LineA2.X >= minLineB1X && LineA2.X <= maxLineB1X)))
                    {
                        ua = 0;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    long a = (LineB2.X - LineB1.X) * (LineA1.Y - LineB1.Y);
                    long b = (LineB2.Y - LineB1.Y) * (LineA1.X - LineB1.X);
                    ua = a - b;
                    // ua is the position along segment A, and ub below is the position along
                    // segment B, both scaled to 0..1000. The segments meet only when both lie in
                    // range.
                    ua = ua * 1000 / denominator;
                    if (ua < 0 || ua > 1000)
                        return null;

                    var c = (LineA2.X - LineA1.X) * (LineA1.Y - LineB1.Y);
                    var d = (LineA2.Y - LineA1.Y) * (LineA1.X - LineB1.X);

                    long ub = c - d;
                    ub = ub * 1000 / denominator;
                    if (ub < 0 || ub > 1000)
                    {
                        return null;
                    }
                }

                var result = new DPPECollision();

                result.ContactPoint = LineA1 + (int) ua*(LineA2 - LineA1)/1000;
                result.Time = (int)ua;
                var x = LineB2.X - LineB1.X;
                var y = LineB2.Y - LineB1.Y;
                // The normal is segment B's direction turned a quarter turn. Its side is set by
                // the order of B1 and B2, and not by the side that A comes from.
                result.Normal = new Vector2Int(-y, x);

                var normalLength = result.Normal.Length;
                result.Normal = result.Normal*1000 / normalLength;

                return result;
        }
    }
}
