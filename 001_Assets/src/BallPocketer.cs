/*
 * Animates one ball into a pocket in two phases, advanced by calling Update once per frame. First
 * the ball spirals in around the pocket centre using angle sa, distance c and height a. When c
 * reaches zero, it moves toward the pocket's target point while fading. Within 0.23 of the target,
 * the ball is marked pocketed and PocketingFinished is raised.
 */
using UnityEngine;

public class BallPocketer
{
  public delegate void PocketingFinishedDel(BallPocketer bp);
  public event PocketingFinishedDel PocketingFinished;

  /// <summary>
  /// Squared every frame of the second phase: 0.985, then about 0.970, then about 0.941, falling
  /// quickly toward zero.
  /// </summary>
  float alpha = 0.985f;

  private bool isBallNotAtPocketCenter;

  private Vector3 pocketCenter;
  private Vector3 pocketEnd;
  private float pocketRadius;

	// cylindrical coordinates
	private float sa;
	private float saDelta;
	private float c;
	private float cDelta;
    private float a;
	private float aDelta;
	private float aMin;

    private Ball b;

	private Vector3 lastPos;

	private bool isBallRotating;

    public BallPocketer(Ball b, int pocketNum, Vector3 velocity)
    {
        this.b = b;
	    var ponket = BallUtil.GetPocketByNum(pocketNum);
	    pocketCenter = ponket.transform.Find("center").position;
	    pocketEnd = ponket.transform.Find("target").position;
        pocketRadius = ponket.GetComponent<SphereCollider>().radius;
      
        b.IsPocketing = true;
        isBallNotAtPocketCenter = true;

		// cylindrical coordinates
		sa = Mathf.Atan2(b.transform.position.z - pocketCenter.z, b.transform.position.x - pocketCenter.x);
	    var radius = b.GetComponent<SphereCollider>().radius;
	    c = Vector2.Distance(new Vector2(b.transform.position.x, b.transform.position.z),
                             new Vector2(pocketCenter.x, pocketCenter.z));
	    //clip дистанции до центра
	    c = System.Math.Max(System.Math.Min(c, pocketRadius-radius/2), 0);
	    // Snaps the ball onto the circle of distance c at its current angle; c has been limited to
	    // between 0 and the pocket radius minus half the ball radius.
	    b.transform.position = new Vector3(Mathf.Cos(sa)*c, b.transform.localPosition.y, Mathf.Sin(sa)*c) + pocketCenter;
		a = b.transform.position.y;
        // The ball sinks at most two ball radii below its starting height.
        aMin = b.transform.position.y - radius*2;
      
	    float v = velocity.magnitude;
        var dirIn = (pocketCenter - pocketEnd).normalized;
        var normalIn = Vector3.Cross(dirIn, velocity.normalized);

		// The spiral turns at 18 radians per second, its direction taken from the sign of the
		// cross product's vertical part; below speed 3 the rate becomes speed times 3.5, e.g. 7
		// for speed 2.
		saDelta = 18f * System.Math.Sign(normalIn.y);
		cDelta = 3f / v;
        
        //слабый удар
        if (v < 3)
          saDelta = v * 3.5f;

        // Inward speed is 3 divided by ball speed, clamped to 0.6..3: speed 2 gives 1.5, speed 10
        // gives 0.6, and speed 0 gives infinity, clamped to 3. The ball sinks at twice that rate.
        cDelta = System.Math.Min(System.Math.Max(cDelta, 0.6f), 3);
	    aDelta = cDelta*2;
      isBallRotating = true;

		// Zero means there is no previous position yet, so the first frame sets no rotation.
		lastPos = Vector3.zero;
    }

    public Ball Ball
    {
        get { return b; }
    }

    public void Update()
    {
        if (isBallNotAtPocketCenter)
        {
            if (isBallRotating)
            {
				sa = sa + saDelta*Time.deltaTime;
				c = c - cDelta*Time.deltaTime;
                a = Mathf.Max(a - aDelta*Time.deltaTime, aMin);
				b.transform.position = new Vector3(Mathf.Cos(sa)*c + pocketCenter.x, a, Mathf.Sin(sa)*c + pocketCenter.z);
              
				// поворачиваем шар по направлению движения
				if (lastPos != Vector3.zero)
				{
					b.transform.rotation = Quaternion.LookRotation(lastPos - b.transform.position);
                }
				lastPos = b.transform.position;

              // приехали
                if (c <= 0)
				{
                        // старт падения..
                        isBallNotAtPocketCenter = false;
                    }
                }
            }
            else
            {
	        alpha *= alpha;
            b.SetPocketingDepth(1-alpha);

            // приближаемся к цели в лузе
            b.transform.position = Vector3.Lerp(b.transform.position, pocketEnd, 6f*Time.deltaTime);
            
            // когда дистанция до цели станет достаточно малой
            if (Vector3.Distance(b.transform.position, pocketEnd) < 0.23f)
            {
                    // SetBallPocketed deactivates the ball before listeners are told.
                    b.SetBallPocketed();

                    if (PocketingFinished != null) PocketingFinished(this);
                }
            }
        }
    }
