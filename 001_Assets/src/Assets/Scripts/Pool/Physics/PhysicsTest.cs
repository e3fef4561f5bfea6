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
            BallUtil.SetBalls(cueBall, balls);

            //prepare transforms for physics transformation
            List<GameObject> listGO = BallUtil.GetAllBalls();

            // Slot 0 always holds the cue ball, so every ball from the shared list shifts up by
            // one index.
            goTransforms = new Transform[listGO.Count + 1];
            goTransforms[0] = cueBall.transform;
            for (int i = 1; i < goTransforms.Length ; i++)
            {
                goTransforms[i] = listGO[i - 1].transform;
            }

            aimlineDraw = new AimShooterPhxTest();
            aimlineDraw.Init(cueBall, null, false);
            Pool.Model = new ModelLocator();

            // The physics scene is sized by sphereCount, not by the ball list, so the two counts
            // have to agree.
            Pool.Model.Physics.Init(new Drarorel.Multiplayer.Simulation.Transformation2D[sphereCount]);

            // Physics must be initialised before the test runs, since SetSphereTransform reads the
            // scene id and world scale.
            yield return StartCoroutine(Test1(goTransforms));
        }
        private Transform[] goTransforms;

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
            Pool.Model.Physics.Physics.SetSphereParameters(Pool.Model.Physics.SceneId, ballID, t, simulationEnabled);
            goTransforms[ballID].localPosition = new Vector3((float)t.Position.X / Pool.Model.Physics.WorldScale(), 0.25f, (float)t.Position.Y / Pool.Model.Physics.WorldScale());
        }

        //thow single goTransforms to test collission
        IEnumerator Test1(Transform[] goTransforms)
        {
            SetSphereTransform(0, new Transformation2D(), true);

            yield return null;
        }
    }
}
