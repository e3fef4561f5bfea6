using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Simulation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pool.Physics
{
    /// <summary>
    /// Test scene that places balls on a plain area and drives the physics wrapper directly.
    /// </summary>
    public class PhysicsTest: MonoBehaviour
    {
        private const int sphereCount = 16; //cueball + 7 white + 7 color + black = 16 
        private const float planeAreaX = 2;//testing area without collissions of spheres with table
        private const float planeAreaZ = 4;

        // Units in meters, it assumes 1 unit = 1 meter.
        public Transform Sphere;
        
        private AimShooterPhxTest aimlineDraw;
        private IEnumerator Run()
        {
            // Gives the scene half a second to finish loading before balls are created.
            yield return new WaitForSeconds(0.5f);

            BallDisplacer bd = new BallDisplacer();
            bd.InstantiateBalls(sphereCount);

            List<GameObject> balls = bd.GetBalls();
            GameObject cueBall = bd.GetCueBall();
            // The table's balls are held in ball order, the cue ball in slot 0.
            List<GameObject> tableBalls = new List<GameObject> { cueBall };
            tableBalls.AddRange(balls);
            BallUtil.SetBalls(tableBalls);

            //prepare transforms for physics transformation
            goTransforms = BallUtil.BallTransforms;

            aimlineDraw = new AimShooterPhxTest();
            aimlineDraw.Init(cueBall, null, false);
            Pool.Model = new ModelLocator { Physics = new PhysicsOwner() };

            // The physics scene is sized by sphereCount, not by the ball list, so the two counts
            // have to agree.
            Transformation2D[] spheres = new Transformation2D[sphereCount];
            for (int i = 0; i < sphereCount; i++) spheres[i] = AtOrigin();
            Pool.Model.Physics.Init(spheres);

            // Physics must be initialised before the test runs, since SetSphereTransform reads the
            // scene id and world scale.
            yield return StartCoroutine(Test1(goTransforms));
        }
        private Transform[] goTransforms;

        // A sphere at the origin of the plain area (the model's Transformation2D() leaves both to its parser).
        static Transformation2D AtOrigin() { return new Transformation2D(new Drarorel.Multiplayer.Maths.Vector2i(), new Drarorel.Multiplayer.Maths.Quaternion()); }

        void Start()
        {
            Debug.Log("PhxWrap Init");
            StartCoroutine(Run());

        }

        /// <summary>
        /// Pushes the transform into the physics scene and mirrors it on the scene object, dividing
        /// by WorldScale to turn physics units back into meters.
        /// </summary>
        void SetSphereTransform(int ballID, Transformation2D t, bool simulationEnabled)
        {
            var sphere = (Drarorel.DPPE.scene.DPPEActor)Pool.Model.Physics.Scene.FindActor(ballID);
            sphere.Position = new Drarorel.DPPE.math.Vector2Int(t.Position.X, t.Position.Y);
            sphere.IsActive = simulationEnabled;
            goTransforms[ballID].localPosition = new Vector3((float)t.Position.X / Pool.Model.Physics.WorldScale(), 0.25f, (float)t.Position.Y / Pool.Model.Physics.WorldScale());
        }

        //thow single goTransforms to test collission
        IEnumerator Test1(Transform[] goTransforms)
        {
            SetSphereTransform(0, AtOrigin(), true);

            yield return null;
        }
    }
}
