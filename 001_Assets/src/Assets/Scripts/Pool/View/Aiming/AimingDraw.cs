/*
 * Owns the table overlays used for aiming: the aim line, the power arrow, the cushion and ball
 * bounce lines, the end dot with its wrong-ball marker, and a hidden target. Init must run first,
 * because it instantiates each object whose prefab resolves and the drawing methods then use those
 * objects directly; Destroy removes them. Callers draw the straight or spin-curved aim line, then
 * the bounce directions for a ball or cushion hit, and may cut the line to the shot's reach.
 * HideAimlines clears everything. Line points pass through SetLinePointPositionToBallsCenter, so
 * they run at ball-centre height.
 */
using UnityEngine;
using Drarorel.DPPE.events;
using Drarorel.Multiplayer.Simulation;

namespace Assets.Scripts.Pool.View.Aiming
{
    public class AimingDraw
    {
        private GameObject aimLineGO;
        private GameObject powerLineGO;
        private GameObject bounceLineGO;
        private GameObject bounceLineColorGO;
        private GameObject bounceLineCueGO;
        private GameObject wrongBallGO;

        private LineRenderer aimLineRenderer;
        private PowerArrow powerLine;
        private LineRenderer bounceLineRenderer;
        private LineRenderer bounceLineColorRenderer;
        private LineRenderer bounceLineCueRenderer;

        private GameObject aimBallDotGO;

        private float ballRadius;
        /// <summary>
        /// The offset (0, ballRadius, 0), set once in Init, is added to every line point and to the
        /// end dot's position.
        /// </summary>
        private Vector3 ballCenterOffset = new Vector3();
        private GameObject targetGO;

        public AimingDraw()
        {
        }

        public void Init(float ballRadius)
        {
            this.ballRadius = ballRadius;
            ballCenterOffset = new Vector3(0, ballRadius, 0);

            GameObject targetPrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/Target");
            if (targetPrefab != null)
            {
                targetGO = Object.Instantiate(targetPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                // The target object is created with its renderer switched off.
                targetGO.GetComponent<Renderer>().enabled = false;
            }

            GameObject aimLinePrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/AimingLineBeforeImpactWhite");
            if (aimLinePrefab != null)
            {
                aimLineGO = Object.Instantiate(Resources.Load("Prefabs/AimingLinePrefabs/AimingLineBeforeImpactWhite"), new Vector3(0, 5, 0), Quaternion.identity) as GameObject;
                aimLineRenderer = aimLineGO.GetComponent<LineRenderer>();
                aimLineRenderer.enabled = false;
                aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));
                // The aim line starts with no vertices; the DrawAimLine overloads set the count.
                aimLineRenderer.SetVertexCount(0);
            }

            GameObject powerLinePrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/PowerLine");
            if (powerLinePrefab != null)
            {
                powerLineGO = Object.Instantiate(powerLinePrefab, new Vector3(0, 5, 0), Quaternion.identity) as GameObject;
                powerLine = powerLineGO.GetComponent<PowerArrow>();
                powerLine.SetEnabled(false);
            }

            GameObject bounceLinePrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/AimingLineAfterImpactMantinelWhite");
            if (bounceLinePrefab != null)
            {
                bounceLineGO = Object.Instantiate(bounceLinePrefab, new Vector3(0, 5, 0), Quaternion.identity) as GameObject;
                bounceLineRenderer = bounceLineGO.GetComponent<LineRenderer>();
                bounceLineRenderer.enabled = false;
                bounceLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));
            }

            GameObject bounceLineColorPrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/AimingLineAfterImpactColor");
            if (bounceLineColorPrefab != null)
            {
                bounceLineColorGO = Object.Instantiate(bounceLineColorPrefab, new Vector3(0, 5, 0), Quaternion.identity) as GameObject;
                bounceLineColorRenderer = bounceLineColorGO.GetComponent<LineRenderer>();
                bounceLineColorRenderer.enabled = false;
                bounceLineColorRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));
            }

            // The cue bounce line uses the same colored prefab as the object-ball line, as a
            // second separate instance.
            GameObject bounceLineColorCuePrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/AimingLineAfterImpactColor");
            if (bounceLineColorCuePrefab != null)
            {
                bounceLineCueGO = Object.Instantiate(bounceLineColorCuePrefab, new Vector3(0, 5, 0), Quaternion.identity) as GameObject;
                bounceLineCueRenderer = bounceLineCueGO.GetComponent<LineRenderer>();
                bounceLineCueRenderer.enabled = false;
                bounceLineCueRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));
            }

            GameObject aimBallDotPrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/AimingLinePrefabs/AimingEndDot");
            if (aimBallDotPrefab != null)
            {
                aimBallDotGO = Object.Instantiate(aimBallDotPrefab);
                aimBallDotGO.SetActive(false);

                // The wrong-ball marker is a child of the end dot, so it can be seen only while
                // the dot is active.
                wrongBallGO = aimBallDotGO.transform.FindChild("GUI_AimingLineBall").FindChild("GuiWrongBall").gameObject;
            }
        }

        public void Destroy()
        {
            Object.Destroy(targetGO);
            Object.Destroy(aimLineGO);
            Object.Destroy(powerLineGO);
            Object.Destroy(bounceLineColorGO);
            Object.Destroy(bounceLineCueGO);
            Object.Destroy(bounceLineGO);
            Object.Destroy(aimBallDotGO);
        }

        public void ShowPower()
        {
            powerLine.SetEnabled(true);
        }

        public void DrawPower(Vector3 cueBallPosition, Vector3 end)
        {
            // Drawing power also enables the aim line renderer; ShowPower is what turns the arrow
            // on.
            aimLineRenderer.enabled = true;
            powerLine.DrawPower(cueBallPosition, end);
        }

        public void UpdateAimLineLengthVisibility(Vector3 start, Vector3 dir, Vector3 cueHitPosition, float distanceFromNormalizedForce)
        {
            // The line's reach is distanceFromNormalizedForce * |dir|. For example, 2 * 3 = 6, so
            // a hit point 10 units from start hides the bounce lines and the dot, moves vertex 1
            // to 6 units along the hit direction and fades the end to transparent. Within reach,
            // the line stays fully opaque.
            if (Vector3.Distance(start, cueHitPosition) > distanceFromNormalizedForce * dir.magnitude)
            {
                bounceLineRenderer.enabled = false;
                aimBallDotGO.SetActive(false);

                bounceLineColorRenderer.enabled = false;
                bounceLineCueRenderer.enabled = false;

                Ray forceRay = new Ray(start, cueHitPosition - start);
                // Only vertex 1 moves, so this expects the two-vertex line drawn by the straight
                // DrawAimLine.
                SetLinePointPositionToBallsCenter(aimLineRenderer, 1, forceRay.GetPoint(distanceFromNormalizedForce * dir.magnitude));
                aimLineRenderer.materials[0].mainTextureScale = GetTextureScale(start, forceRay.GetPoint(distanceFromNormalizedForce * dir.magnitude));
                aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0));
            }
            else aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));
        }

        /// <summary>
        /// Options for visualization of aiming line when spin was used
        /// </summary>
        /// <param name="bsd"></param>
        public void DrawAimLine(BallSpinData bsd, bool fade = false)
        {
            aimLineRenderer.enabled = true;
            aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));

            // One vertex per trajectory point; the texture scale is not recomputed in this
            // overload.
            aimLineRenderer.SetVertexCount(bsd.trajectoryPositions.Count);
            for (int i = 0; i < bsd.trajectoryPositions.Count; i++)
            {
                SetLinePointPositionToBallsCenter(aimLineRenderer, i, bsd.trajectoryPositions[i]);
            }

            // With fade, the end colour's alpha is 0, so the line fades out toward its last point.
            if (fade)
                aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0));
        }

        /// <summary>
        /// Options for visualization of aiming line
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void DrawAimLine(Vector3 start, Vector3 end, bool fade = false)
        {
            aimLineRenderer.enabled = true;
            aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));

            aimLineRenderer.SetVertexCount(2);
            SetLinePointPositionToBallsCenter(aimLineRenderer, 0, start);
            SetLinePointPositionToBallsCenter(aimLineRenderer, 1, end);
            // The texture scale follows the line's length, so the pattern keeps a constant
            // spacing.
            aimLineRenderer.materials[0].mainTextureScale = GetTextureScale(start, end);


            if (fade)
                aimLineRenderer.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0));
        }

        /// <summary>
        /// Cue ball bounce visualization
        /// </summary>
        public void DrawAimDirections(BallDirectionsData bd, float aimlineSize, bool bouncesVisible = true)
        {
            if (bouncesVisible)
            {
                bounceLineColorRenderer.enabled = true;
                bounceLineCueRenderer.enabled = true;

                SetLinePointPositionToBallsCenter(bounceLineColorRenderer, 0, bd.ballHitPosition);
                // The object ball's line gets aimlineSize * (90 - angle) / 90 plus one ball
                // radius, and the cue ball's line gets aimlineSize * angle / 90. For example,
                // angle 30 and size 3 give 2 + ballRadius and 1, while an angle of 0 gives the cue
                // ball's line no length.
                SetLinePointPositionToBallsCenter(bounceLineColorRenderer, 1, bd.ballDirectionRay.GetPoint((aimlineSize * (90 - bd.angle)) / 90 + ballRadius));

                SetLinePointPositionToBallsCenter(bounceLineCueRenderer, 0, bd.cueHitPosition);
                SetLinePointPositionToBallsCenter(bounceLineCueRenderer, 1, bd.cueDirectionRay.GetPoint((aimlineSize * (90 - (90 - bd.angle))) / 90));
            }

            aimBallDotGO.SetActive(true);
            // Moved even when bounces are hidden, so the dot always marks the cue ball's contact
            // point.
            aimBallDotGO.transform.position = bd.cueHitPosition + ballCenterOffset;
        }

        /// <summary>
        /// Cue ball bounce visualization on the edge of table
        /// </summary>
        /// <param name="cd"></param>
        /// <param name="aimlineSize"></param>
        public void DrawAimDirections(CushionDirectionsData cd, float aimlineSize)
        {
            bounceLineRenderer.enabled = true;

            SetLinePointPositionToBallsCenter(bounceLineRenderer, 0, cd.cueHitPosition);

            // The cushion line has a fixed length of aimlineSize along the reflected ray.
            Vector3 directionLinePoint = cd.reflectedRay.GetPoint(aimlineSize);
            SetLinePointPositionToBallsCenter(bounceLineRenderer, 1, directionLinePoint);

            aimBallDotGO.SetActive(true);
            aimBallDotGO.transform.position = cd.cueHitPosition + ballCenterOffset;
        }

        /// <summary>
        /// HIDES ALL THE AIMINGLINES
        /// </summary>
        public void HideAimlines()
        {
            // Dropping the vertices as well as disabling means that re-enabling the renderer, as
            // DrawPower does, shows nothing until points are set again.
            aimLineRenderer.SetVertexCount(0);
            aimLineRenderer.enabled = false;

            bounceLineRenderer.enabled = false;

            bounceLineColorRenderer.enabled = false;
            bounceLineCueRenderer.enabled = false;

            powerLine.SetEnabled(false);

            aimBallDotGO.SetActive(false);
        }

        public void UpdateWrongBallGui(EventType etype, int ballID, BallTypes ballType)
        {
            // ERROR always shows the marker and event types other than WARNING or ERROR hide it;
            // WARNING decides by the player's ball type, as annotated below.
            if (etype == EventType.WARNING)
            {
                /* if ball type is set and the hit ball is of another type */
                if (ballType != 0 && ballType != BallUtil.GetBallTypeByID(ballID))
                {
                    wrongBallGO.SetActive(true);
                }
                /* if ball type is not set and the hit ball is the eight ball */
                else if (ballType == 0 && BallUtil.GetBallTypeByID(ballID) == BallTypes.BT_BALL_EIGHT)
                {
                    wrongBallGO.SetActive(true);
                }
                else 
                {
                    wrongBallGO.SetActive(false);
                }


            }
            else if (etype == EventType.ERROR)
            {
                wrongBallGO.SetActive(true);
            }
            else
            {
                wrongBallGO.SetActive(false);
            }
        }

        private Vector2 GetTextureScale(Vector3 start, Vector3 end)
        {
            Vector2 textureScale = new Vector2(1, 1);

            float distance;
            distance = Vector3.Distance(start, end);
            // One texture repeat per 8 units of length, so a 4-unit line gets an x scale of 0.5; y
            // stays 1.
            textureScale.x = distance / 8f;

            return textureScale;
        }
        /// <summary>
        /// Setting of position of current way point of aiming line to the center of ball (ball size is not equal 0 in y axis)
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="pid"></param>
        /// <param name="pos"></param>
        private void SetLinePointPositionToBallsCenter(LineRenderer renderer, int pid, Vector3 pos)
        {
            renderer.SetPosition(pid, pos + ballCenterOffset);
        }
    }
}
