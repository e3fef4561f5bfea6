/*
 * Geometry helpers for the pool AI, working in integer table units on a DPPEScene. They find a
 * free spot for a ball, sort pockets by distance, choose cue-ball spots for pots and cushion
 * shots, and ask the scene's raycasts whether a path is blocked. The table bounds sit in two
 * static fields that only SetMinMaxTableCorners fills, from AIEnviromentFactory and the current
 * match's GameType in Pool.Model. GetNonCollidingPosition refreshes them itself, while
 * GetPointOnTableBoarderInDirection relies on an earlier call. Normalized directions are turned
 * back into distances by dividing by 1000.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using Drarorel.Utilities;
using UnityEngine;

namespace Drarorel.DPPE.ai {
    public class AIHelper {

        /// <summary>
        /// Two touching balls are 500 apart centre to centre; placement adds BALLS_MIN_GAP to keep
        /// them 625 apart.
        /// </summary>
        public const int BALL_RADIUS = 250;
        public const int BALLS_MIN_GAP = 125;
        public const int POCKET_RADIUS = 500;
        /// <summary>
        /// Slack for HasCleanWayToPoint: a hit up to 50 short of the target still counts as a clear
        /// way.
        /// </summary>
        private const int MIN_DELTA = 50;

        private const int RAYCAST_DISTANCE = 20; //in meters
        public const int CYCLE_LIMIT = 5000;

    
        private static Vector2Int minTableCorner;
        private static Vector2Int maxTableCorner;

        public static Vector2Int MinTableCorner {
            get {
                return minTableCorner;
            }
        }

        public static Vector2Int MaxTableCorner {
            get {
                return maxTableCorner;
            }
        }

        public static void SetMinMaxTableCorners() {
            AIEnviromentFactory.MinMaxCorners(AIEnviromentFactory.TableCorners(Pool.Model.Match.GameType),out minTableCorner, out maxTableCorner);
        }

   


        public static Vector2Int GetNonCollidingPosition(
            DPPEScene s,
            DPPEActor actor,
            Vector2Int startPos) {
            Vector2Int position = startPos;

            int cycles = 0;
            float distanceFromStart = 0;
            // Starting at 2π with distance 0 tests startPos itself first. The angle then passes
            // 2π, so the radius becomes 50 and the angle restarts at 0. After that the angle steps
            // by π/4 around each ring, and every finished ring adds 50 to the radius.
            float angle = (float) (2 * Math.PI);

            bool colliding = true;


            SetMinMaxTableCorners();
            while (colliding) {
                colliding = false;

                position = new Vector2Int(
                    startPos.X + (int) (Math.Cos(angle) * distanceFromStart),
                    startPos.Y + (int) (Math.Sin(angle) * distanceFromStart));

                // A candidate is accepted only when the ball fits inside the table shrunk by
                // BALL_RADIUS and every other active actor's centre is at least 625 away. The
                // actor itself is skipped by comparing the scene index with actor.ID.
                if (IsOnTable(minTableCorner, maxTableCorner, position, BALL_RADIUS)) {
                    for (int i = 0; i < s.Actors; i++) {
                        DPPEActor otherActor = s.GetActor(i) as DPPEActor;
                        if (i != actor.ID && otherActor.IsActive) {
                            if ((position - otherActor.Position).Length < (2 * BALL_RADIUS + BALLS_MIN_GAP)) {
                                colliding = true;
                            }
                        }
                    }
                }
                else {
                    colliding = true;
                }

                angle = angle + (float) (Math.PI / 4);

                if (angle >= (2 * Math.PI)) {
                    distanceFromStart = distanceFromStart + 50;
                    angle = 0;
                }

                cycles++;

                // After CYCLE_LIMIT candidates the loop ends with Vector2Int.Zero, which is the
                // centre of these table layouts.
                if (cycles > CYCLE_LIMIT) {
                    position = Vector2Int.Zero;
                    colliding = false;
                }
            }

            return position;
        }


        public static bool IsOnTable(Vector2Int minTableCorner, Vector2Int maxTableCorner, Vector2Int targetPos,
            int radius = 0) {
            // Shrinks the rectangle by radius on every side and tests inclusively. With the table
            // corners and radius 250, X must lie in -6950..6950 and Y in -3250..3250.
            Vector2Int radiusOffset = new Vector2Int(radius, radius);
            Vector2Int minTableCornerWithOffset = minTableCorner + radiusOffset;
            Vector2Int maxTableCornerWithOffset = maxTableCorner - radiusOffset;

            return targetPos.X >= minTableCornerWithOffset.X
                && targetPos.X <= maxTableCornerWithOffset.X
                   && targetPos.Y >= minTableCornerWithOffset.Y
                       && targetPos.Y <= maxTableCornerWithOffset.Y;
        }

        /// <summary>
        /// Selection sort: each pass moves the nearest remaining pocket to the result, and the
        /// strict &lt; keeps the earlier pocket on a tie, so all pockets come back nearest first.
        /// The list comes fresh from PoketsFor, so removing items from it touches no shared state.
        /// </summary>
        public static List<AIPocket> ClosestPockets(Vector2Int toPoint) {
            List<AIPocket> allPockets = AIEnviromentFactory.PoketsFor(Pool.Model.Match.GameType);
            List<AIPocket> pocketsToReturn = new List<AIPocket>(allPockets.Count);
            while (allPockets.Count > 0) {
                AIPocket closest = allPockets[0];
                int minDistance = GetDistance(toPoint, closest.Position);

                for (int i = 1; i < allPockets.Count; i++) {
                    if (GetDistance(toPoint, allPockets[i].Position) < minDistance) {
                        minDistance = GetDistance(toPoint, allPockets[i].Position);
                        closest = allPockets[i];
                    }
                }

                pocketsToReturn.Add(closest);
                allPockets.Remove(closest);
            }

            return pocketsToReturn;

        }

        /// <summary>
        /// Returns where cue ball should be placed to make ball going into pocket
        /// </summary>
        /// <returns>The ball position to put a ball in a pocket.</returns>
        /// <param name="ballPosition">Ball position.</param>
        /// <param name="pocketPosition">Pocket position.</param>
        /// <param name="minDistFromBall">Minimum dist from ball.</param>
        /// <param name="maxDistFromBall">Max dist from ball.</param>
        public static Vector2Int CueBallPositionToPutABallInAPocket(
            Vector2Int ballPosition,
            Vector2Int pocketPosition,
            int minDistFromBall = BALL_RADIUS * 2,
            int maxDistFromBall = BALL_RADIUS * 5) {

            // The vector points from the pocket to the ball, so the cue ball lands on the far side
            // of the ball, on the line through the pocket and the ball.
            Vector2Int toPocketVector = ballPosition - pocketPosition;

            // Dividing by the larger absolute component makes that component ±1, so the random
            // distance is measured along the dominant axis. Example: ball (1000,0) and pocket
            // (7200,3500) give (-6200,-3500), which becomes (-1,-0.5645); a distance of 1000
            // yields (-1000,-564), placing the cue ball at (0,-564).
            float divider = Math.Abs(toPocketVector.X) <= Math.Abs(toPocketVector.Y) ? Math.Abs(toPocketVector.Y) : Math.Abs(toPocketVector.X);
            float x = ((float)toPocketVector.X) / divider;
            float y = ((float)toPocketVector.Y) / divider;

            float distance_to_ball = RandomUtil.NextInt32(minDistFromBall, maxDistFromBall);
            x *= distance_to_ball;
            y *= distance_to_ball;
        
            Vector2Int modifier = new Vector2Int((int)x, (int)y);

            Vector2Int cueBallPosition = ballPosition + modifier;

            return cueBallPosition;
        }

        /// <summary>
        /// Returns cue ball position for hit on cushion
        /// </summary>
        /// <returns>The mirrored ball position.</returns>
        /// <param name="s">The s component.</param>
        /// <param name="ballPosition">Ball position.</param>
        /// <param name="cushion">Cushion.</param>
        public static Vector2Int GetMirroredBallPosition(DPPEScene s, DPPEActor actor, Vector2Int ballPosition,
            CushionPosition cushion) {
            Vector2Int hitNormal = Vector2Int.Zero;
            Vector2Int normalProjection = Vector2Int.Zero;
            Vector2Int position = Vector2Int.Zero;
            int radius = (actor.Collider as DPPECircleCollider).Radius;

            // The CushionPosition value doubles as the static-actor index, so the enum must match
            // the scene's static actor order. A collider that is not a DPPELineCollider ends the
            // method with Vector2Int.Zero.
            DPPELineCollider cushionCollider = s.GetStaticActor((int) cushion).Collider as DPPELineCollider;

            if (cushionCollider == null) {
                return position;
            }

            // normalProjection picks the axis across the cushion: Y for Top and Bottom, X for Left
            // and Right. hitNormal carries the sign given for each side, and multiplied by the
            // ball radius it shifts the mirror line one radius away from the cushion line through
            // P1.
            if (cushion == CushionPosition.Top) {
                normalProjection = new Vector2Int(0, 1);
                hitNormal = new Vector2Int(0, -1);
            } else if (cushion == CushionPosition.Bottom) {
                normalProjection = new Vector2Int(0, 1);
                hitNormal = new Vector2Int(0, 1);
            } else if (cushion == CushionPosition.Left) {
                normalProjection = new Vector2Int(1, 0);
                hitNormal = new Vector2Int(1, 0);
            } else if (cushion == CushionPosition.Right) {
                normalProjection = new Vector2Int(1, 0);
                hitNormal = new Vector2Int(-1, 0);
            }

            // Reflection form: ballPosition plus twice the offset from the ball to that shifted
            // line, where the offset is built from P1 - ballPosition through Vector2Int.Zip with
            // normalProjection.
            position = ballPosition + 2 * (Vector2Int.Zip(cushionCollider.P1 - ballPosition, normalProjection) + radius * hitNormal);

            return position;
        }

        /// <summary>
        /// Casts from startPos toward endPos over RAYCAST_DISTANCE, static actors included, and
        /// returns the first entry the scene reports, or null when nothing is hit. endPos sets only
        /// the direction of the cast, not its length.
        /// </summary>
        public static DPPECollision GetClosestBallHit(DPPEScene s, DPPEActor actor, Vector2Int startPos, Vector2Int endPos) {
            List<DPPECollision> collisions = s.GetRaycastCollisions(
                                                 actor.ID, 
                                                 startPos, 
                                                 GetDirection(startPos, endPos),
                                                 RAYCAST_DISTANCE,
                                                 true
                                             );
            if (collisions.Count > 0) {
                return collisions[0];
            }
            return null; 

        }

        /// <summary>
        /// Same cast, but along a dir given by the caller, which is not normalized here. Non-static
        /// hits are skipped, and the first static one is returned, or null if there is none.
        /// </summary>
        public static DPPECollision GetClosestBallHitWithCushion(DPPEScene s, DPPEActor actor, Vector2Int startPos, Vector2Int dir) { 
            List<DPPECollision> collisions = s.GetRaycastCollisions(
                    actor.ID, 
                    startPos, 
                    dir,
                    RAYCAST_DISTANCE,
                    true
                );
            if (collisions.Count > 0) {
                for (int i = 0; i < collisions.Count; i++) {
                    if (collisions[i].IsStatic) {
                        return collisions[i];
                    }
                }
                
            }

            return null; 

        }

        public static bool HasCleanWayToPoint(DPPEScene s, DPPEActor actor, Vector2Int startPos, Vector2Int endPos, bool includeStatic = true) {
            List<DPPECollision> collisions = s.GetRaycastCollisions(
                    actor.ID, 
                    startPos, 
                    GetDirection(startPos, endPos),
                    RAYCAST_DISTANCE,
                    includeStatic
                );
            // Only the first reported hit is measured: the direction times RAYCAST_DISTANCE gives
            // the full ray, and Time scales it in thousandths. The way counts as blocked only if
            // that hit lies more than MIN_DELTA short of endPos. Example: with endPos 3000 away, a
            // hit at 2900 gives 2950 < 3000 and returns false, while a hit at 2960 gives 3010 and
            // passes.
            if (collisions.Count > 0) {
                Vector2Int hitPoint = GetDirection(startPos, endPos) * RAYCAST_DISTANCE;
                hitPoint *= collisions[0].Time;
                hitPoint /= 1000;
                int distanceToHit = hitPoint.Length;
                if (distanceToHit + MIN_DELTA < GetDistance(endPos, startPos)) {
                    return false;
                }
            }

            return true;

        }

        public static Vector2Int GetBallHitPositionToPocket(Vector2Int ballPosition, Vector2Int pocketPosition) {
            // Steps POCKET_RADIUS (500) back from the ball, away from the pocket. 500 is also
            // twice BALL_RADIUS, the centre distance at which a cue ball touches the object ball
            // along the pocket line.
            return GetPoint(-POCKET_RADIUS, ballPosition, pocketPosition - ballPosition);
        }



        /// <summary>
        /// Angle in degrees at hitPosition between the directions to the ball and to the pocket,
        /// using the int product of the two vectors as their dot product. Example: ball (0,0), hit
        /// (-500,0) and pocket (1000,0) give 750000 / (500·1500) = 1, so the angle is 0. The clamp
        /// keeps Acos defined when rounded integer lengths push the ratio past ±1.
        /// </summary>
        public static float GetAngleBetweenHitAndPocket(Vector2Int ballPosition, Vector2Int hitPosition, Vector2Int pocketPosition) {
            Vector2Int hitOne = hitPosition - ballPosition;
            Vector2Int hitTwo = hitPosition - pocketPosition;
            int vectorsPower = hitOne * hitTwo;
            int hitOneLenght = hitOne.Length;
            int hitTwolenght = hitTwo.Length;
            float cosAngle = (float)vectorsPower/(hitOneLenght*hitTwolenght);
            if (cosAngle > 1) cosAngle = 1;
            if (cosAngle < -1) cosAngle = -1;
            float acos = (float) Math.Acos(cosAngle);

            return acos * Mathf.Rad2Deg;
        }

        public static Vector2Int GetPoint(int distance, Vector2Int from, Vector2Int direction) {
            Vector2Int direction_normalized = direction.Normalize();
            // Multiplying by distance before dividing by 1000 keeps integer precision. A negative
            // distance moves backwards, which is how GetBallHitPositionToPocket uses it.
            return from + direction_normalized * distance / 1000;
        }

        public static Vector2Int GetDirection(Vector2Int from, Vector2Int to) {
            return (to - from).Normalize();
        }

        public static int GetDistance(Vector2Int a, Vector2Int b) {
            return (a - b).Length;
        }

        /// <summary>
        /// Diagonal of the corner-pocket rectangle; for both layouts it spans (-7200,-3500) to
        /// (7200,3500), about 16011 units.
        /// </summary>
        public static int GetTableDiagonal(List<AIPocket> allPockets) {

            List<Vector2Int> corners = AIEnviromentFactory.GetCornersFromPockets(allPockets);

            Vector2Int minTableCorner, maxTableCorner;
            AIEnviromentFactory.MinMaxCorners(corners, out minTableCorner, out maxTableCorner);
            return Vector2Int.Distance(minTableCorner, maxTableCorner);
        }
        /// <summary>
        /// Returns raytracing results
        /// </summary>
		/// <param name="startPoint">from point</param>
        /// <param name="towardPoint">toward point</param>
        /// <returns>Point on boarder at the direction</returns>
        public static Vector2Int GetPointOnTableBoarderInDirection(Vector2Int startPoint, Vector2Int towardPoint) {
            
            // Reads the static corners, so SetMinMaxTableCorners must have run first. Edges are
            // tried in this order: min X, max X, max Y, min Y. The first accepted crossing wins,
            // so a ray through a corner reports the earlier edge, and with no crossing the result
            // is Vector2Int.Zero.
            Vector2Int foundPoint = Vector2Int.Zero;

            if (TableBoarderIntersection(
                startPoint,
                towardPoint,
                minTableCorner,
                new Vector2Int(minTableCorner.X, maxTableCorner.Y),
                out foundPoint
                )) {
                return foundPoint;
            }

            if (TableBoarderIntersection(
                startPoint,
                towardPoint,
                new Vector2Int(maxTableCorner.X, minTableCorner.Y),
                maxTableCorner,
                out foundPoint
                )) {

                return foundPoint;
            }

            if (TableBoarderIntersection(
                startPoint,
                towardPoint,
                new Vector2Int(minTableCorner.X, maxTableCorner.Y),
                maxTableCorner,
                out foundPoint
                )) {
                return foundPoint;

            }

            if (TableBoarderIntersection(
                startPoint,
                towardPoint,
                minTableCorner,
                new Vector2Int(maxTableCorner.X, minTableCorner.Y),
                out foundPoint
                )) {
                return foundPoint;
            }

            return foundPoint;
        }

        private static bool TableBoarderIntersection(Vector2Int startPoint, Vector2Int towardPoint, Vector2Int corner90one, 
            Vector2Int corner90two, out Vector2Int boarderPoint) {
        
            Vector2Int intersectionPoint = Vector2Int.Zero;
            boarderPoint = Vector2Int.Zero;
            Vector2Int delta = towardPoint - startPoint;
            Vector2Int maybeDelta;
            bool Parallel = false;

            intersectionPoint = Assets.Scripts.Utils.MathUtils.LineIntersectionPoint(
                startPoint, 
                towardPoint, 
                corner90one, 
                corner90two, out Parallel);
            
            // A parallel edge yields nothing. Otherwise the crossing must lie on the towardPoint
            // side of startPoint on each axis, where zero counts as either side, and inside the
            // edge's inclusive bounding box. Example: from (0,0) toward (1000,500), the min-X edge
            // gives (-7200,-3600), which is behind the start; the max-X edge gives (7200,3600),
            // which is past Y 3500; the max-Y edge gives (7000,3500), which is returned.
            if (!Parallel) {

                maybeDelta = intersectionPoint - startPoint;

                if (((delta.X >= 0 && maybeDelta.X >= 0) ||
                        (delta.X <= 0 && maybeDelta.X <= 0)) &&
                    ((delta.Y >= 0 && maybeDelta.Y >= 0) ||
                        (delta.Y <= 0 && maybeDelta.Y <= 0))) {


                    int minX = corner90one.X >= corner90two.X ? corner90two.X : corner90one.X;

                    int maxX = corner90one.X <= corner90two.X ? corner90two.X : corner90one.X;

                    int minY = corner90one.Y >= corner90two.Y ? corner90two.Y : corner90one.Y;

                    int maxY = corner90one.Y <= corner90two.Y ? corner90two.Y : corner90one.Y;

                    if (intersectionPoint.X >= minX &&
                        intersectionPoint.X <= maxX &&
                        intersectionPoint.Y >= minY &&
                        intersectionPoint.Y <= maxY) {

                        boarderPoint = intersectionPoint;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
