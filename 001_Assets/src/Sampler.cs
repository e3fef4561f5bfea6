/*
 * Samples shot outcomes offline: for each point of a 31 by 31 spin grid, it shoots 41 cue balls,
 * one per power level, and records where each one travels. FixedUpdate drives the cycle. When all
 * balls sleep it calls ShootBalls, while they move it appends sampled positions to each ball's
 * name, and once they all sleep again WriteTrajectories turns the names into short arrays. The
 * write after the last spin point also calls WriteBinary to save every entry to a file.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Globalization;

public class Sampler : MonoBehaviour
{
    public const float MAX_POWER = 8;
    public const float MIN_POWER = 1;

    public const int X_SAMPLES = 30;
    public const int Y_SAMPLES = 30;
    
    public const int STRENGTH_SAMPLES = 40;
    
    Vector3 startingPosition;
    int currentX;
    int currentY;
    List<GameObject> balls;
    AimShooterPhxTest shooter;

    bool finished;

    int cnt = 0;

    bool areBallsSleeping = true;

    short[][] trajectories;

    int nextIndex = 0;

    int mod = 1;

    Vector2 spin;

    void Start()
    {
        // No match here: the model holds only the physics the shooter converts its shots with.
        Assets.Scripts.Pool.Pool.Model = new ModelLocator { Physics = new Assets.Scripts.Pool.Physics.PhysicsOwner() };
        Assets.Scripts.Pool.Pool.Model.Physics.Init(new Drarorel.Multiplayer.Simulation.Transformation2D[0]);
        shooter = new AimShooterPhxTest();

        // There is one entry per ball per shot: 31 spin columns times 31 rows times 41 powers
        // gives 39,401 entries, which WriteTrajectories fills in order through nextIndex.
        trajectories = new short[(X_SAMPLES+1) * (Y_SAMPLES+1) * (STRENGTH_SAMPLES+1)][];

        startingPosition = new Vector3(100, 100.75f, 100);

        balls = new List<GameObject>();

        GameObject prefab = (GameObject)Resources.Load("Prefabs/Balls/CueBall_Basic");  
        for (int i = 0; i <= STRENGTH_SAMPLES; i++)
        {
            GameObject g = GameObject.Instantiate(prefab);
            g.layer = LayerMask.NameToLayer("SamplerBalls");

            g.transform.position = startingPosition;

            g.GetComponent<Rigidbody>().WakeUp();

            balls.Add(g);
        }
        shooter.Init(balls[0], null, true);
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        bool hasBeenReset = false;
        bool wasMod = false;

        if (areBallsSleeping && !finished)
        {
            ShootBalls();
            cnt = 0;
            mod = 1;
            hasBeenReset = true;
        }

        for(int i = 0; i < balls.Count; i++)
        {
            Rigidbody r = balls[i].GetComponent<Rigidbody>();

            if (!r.IsSleeping() || hasBeenReset)
            {
                // All balls share one counter and divisor, and mod grows by one after each sampled
                // step. Samples therefore land on steps 0, 1, 4, 8, 13 after a shot, and the
                // spacing keeps widening.
                if (cnt % mod == 0)
                {
                    Vector2 pos = new Vector2(r.position.x - startingPosition.x, r.position.z - startingPosition.z);

                    // Offsets from the start are stored in hundredths and rounded, so an x offset
                    // of 1.234 is appended as 123.
                    balls[i].name += "," + Mathf.Round((r.position.x - startingPosition.x) * 100).ToString(CultureInfo.InvariantCulture)
                                         + "," + Mathf.Round((r.position.z - startingPosition.z) * 100).ToString(CultureInfo.InvariantCulture);

                    wasMod = true;

                    // A ball more than 18 units from the start in the x-z plane is put to sleep,
                    // which ends its recording.
                    if (pos.magnitude > 18)
                    {
                        r.Sleep();
                    }
                }
            }
        }

        if (wasMod)
        {
            mod++;
            cnt = 0;
        }

        // The write happens only on the step where moving balls are first found all asleep, never
        // on the shot step itself.
        if (!areBallsSleeping && CheckBallsSleeping() && !hasBeenReset)
        {
            WriteTrajectories();
        }

        if (!hasBeenReset)
        {
            areBallsSleeping = CheckBallsSleeping();
        }

        if (!hasBeenReset)
        {
            cnt += 1;
        }
    }

    void WriteTrajectories()
    {
        for (int i = 0; i < balls.Count; i++)
        {
            List<short> data = new List<short>();
            string[] tempArray = balls[i].name.Split(',');
            // The first short counts the name's tokens (spin x, spin y, power, then offset pairs),
            // so the parser knows where each entry ends.
            data.Add((short)tempArray.Length);
            for (int j = 0; j < tempArray.Length; j++)
            {
                // Each token is parsed as a float and cast to short, which drops any fraction.
                data.Add((short)float.Parse(tempArray[j], CultureInfo.InvariantCulture));
            }

            trajectories[nextIndex] = data.ToArray();
            nextIndex++;
        }

        if (finished)
        {
            WriteBinary();
        }
    }
    void WriteBinary()
    {
        FileStream file = new FileStream(Application.persistentDataPath + "/trajectories.bytes", FileMode.Create);
        Debug.Log(Application.persistentDataPath + "/trajectories.bytes");
        
        BinaryWriter writer = new BinaryWriter(file);

        writer.Write(trajectories.Length);

        for (int i = 0; i < trajectories.Length; i++)
        {
            for (int j = 0; j < trajectories[i].Length; j++)
            {
                writer.Write(trajectories[i][j]);
            }
        }

        writer.Close();
        file.Close();

    }

    void ShootBalls()
    {
        areBallsSleeping = false;

        // Maps grid steps 0 to 30 onto -1 to 1: step 0 gives -1, step 15 gives 0 and step 30 gives
        // 1.
        spin = new Vector2( (currentX * 2) / (float)X_SAMPLES - 1, (currentY * 2) / (float)Y_SAMPLES - 1);

        Assets.Scripts.Pool.Pool.Observer.FireEvent(new CueSpinChangedEvent(spin.x, spin.y, true));

        Vector3 pos = new Vector3(startingPosition.x, balls[0].transform.position.y, startingPosition.z);
        for (int i = 0; i < balls.Count; i++)
        {
            balls[i].transform.position = pos;

            Vector3 force = new Vector3(1, 0, 0);
            // Ball i gets a power factor from 1 for i = 0 up to 8 for i = 40, in steps of 0.175.
            float velocityFactor = i * 7.0f/ STRENGTH_SAMPLES + 1;
            force = force * velocityFactor;

            shooter.Shoot(force, balls[i].GetComponent<Rigidbody>());

            balls[i].name = spin.x.ToString(CultureInfo.InvariantCulture) + "," + spin.y.ToString(CultureInfo.InvariantCulture) + "," + velocityFactor.ToString(CultureInfo.InvariantCulture);
        }

        // The X spin index advances on each shot and wraps into the next Y row. Passing row 30
        // marks the sweep finished after 961 shots.
        currentX += 1;
        if (currentX > X_SAMPLES)
        {
            currentX = 0;
            currentY += 1;

            if (currentY > Y_SAMPLES)
            {
                finished = true;
            }
        }
    }

    bool CheckBallsSleeping()
    {
        bool areAsleep = true;
        for (int i = 0; i < balls.Count; i++)
        {
            if (!balls[i].GetComponent<Rigidbody>().IsSleeping())
            {
                areAsleep = false;
                break;
            }
        }
        return areAsleep;
    }
}
