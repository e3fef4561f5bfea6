/*
 * Racks the balls for a new table. It builds fifteen triangle spots and one cue ball spot in table
 * units, then scales and mirrors them. Some ball types go to fixed spots and the rest are drawn at
 * random from a pool of spots. Randomness comes from a small static generator whose seed is shared
 * by every call, so each layout depends on how many numbers were drawn before it. Table's
 * constructor calls CreateBalls after it has set its dimensions.
 */
using System;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.Multiplayer.Tables
{
    // The game's global Ball component would hide the simulation ball here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class TableManager
    {
        #region Constants
        /// <summary>
        /// Columns are spaced at 95% of a diameter: with a 50 diameter, (int)(50 * 0.95) = 47.
        /// </summary>
        const float     BALL_DISTANCE_MULTIPLIER = 0.95f; 
        /// <summary>
        /// yCalibration is RandInt(0, 5) + 1, so 1 to 6 extra units are added to the vertical gaps.
        /// </summary>
        const Int32     BALL_DISTANCE_RANDOM_MAX = 5;
        const Int32     TRIANGLE_RANDOM_MAX = 10;
        /// <summary>
        /// Divides the spacing for rows with an even number of balls: (int)(50 * 0.95 / 1.75) = 27.
        /// Those balls sit 27 units plus yCalibration either side of the centre line.
        /// </summary>
        const Single    EVEN_COLUMN_CALIBRATION = 1.75f;
        #endregion

        #region Functions


        //-----------------------------------------------------------------------------
        static volatile int RandSeed = 1;

        //random number generator
        //generated number in range of [-1.0 - 1.0]
        private static float RandFloat()
        {
            // Multiplies in 32-bit int arithmetic, letting the product wrap in the default
            // unchecked context. Because 16807 and the starting seed 1 are both odd, the seed
            // stays odd and never sticks at zero.
            RandSeed *= 16807;
            // 4.656613e-10 is about 1 / 2^31, so any int seed maps into [-1, 1). The first call
            // gives 16807 * 4.656613e-10 ≈ 0.0000078.
            return RandSeed * 4.656613e-10f;
        }

        //random number generator
        //generated number in range of [min - max]
        private static int RandInt ( int from, int to )
        {
            //end of range cannot be smaller than beginning
	        if ( to < from ) { to = from; }

            //prepare a random value in range of [0.0 - 1.0]
            float r = RandFloat() / 2.0f + 0.5f;

            // scale it to the new range and convert it to an int
	        return from + (Int32) ((r) * (to - from));
        }

        #endregion

        #region Initialisation
        //-----------------------------------------------------------------------------
        public TableManager()
        {

        }

        //-----------------------------------------------------------------------------

        public static Ball[] CreateBalls(Table table)
        {
            List<Ball> ballsCreate = new List<Ball>();

            int pyrX = TableManager.RandInt(0, TRIANGLE_RANDOM_MAX) * TRIANGLE_RANDOM_MAX;
            int yCalibration = TableManager.RandInt(0, BALL_DISTANCE_RANDOM_MAX) + 1;
            // The triangle's middle column of three balls sits at x = TableWidth * 0.25, which is
            // 375 on the default table, on the centre line y = 0.
            Vector2i trianglePosition = new Vector2i((int)( table.TableWidth * 0.25f ), 0);
            List<Vector2i> ballPositions =  new List<Vector2i>();
            // Index 0 is the cue ball spot, half a table left of the triangle: 375 - 750 = -375.
            // Indices 1 to 15 follow column by column with 1, 2, 3, 4 and 5 balls.
            ballPositions.Add(new Vector2i(trianglePosition.X - table.TableWidth / 2, trianglePosition.Y ));
            ballPositions.Add(new Vector2i(trianglePosition.X - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ) , trianglePosition.Y ));
            ballPositions.Add(new Vector2i(trianglePosition.X - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION ) - yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION ) + yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X, trianglePosition.Y  - table.BallDiameter - yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X, trianglePosition.Y  ));
            ballPositions.Add(new Vector2i(trianglePosition.X, trianglePosition.Y  + table.BallDiameter + yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION ) - table.BallDiameter - yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  - (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION ) ));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION )  ));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER ), trianglePosition.Y  + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER / EVEN_COLUMN_CALIBRATION ) + table.BallDiameter + yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ), trianglePosition.Y  - table.BallDiameter * 2 - yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ), trianglePosition.Y  - table.BallDiameter - yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ), trianglePosition.Y  ));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ), trianglePosition.Y  + table.BallDiameter + yCalibration));
            ballPositions.Add(new Vector2i(trianglePosition.X + (int)( table.BallDiameter * BALL_DISTANCE_MULTIPLIER * 2 ), trianglePosition.Y  + table.BallDiameter * 2 + yCalibration));

            for(int i = 0; i < ballPositions.Count; i++)
            {
                // Scales to position units (times 10, the factor Table uses for its inner bounds)
                // and mirrors through the origin in one step. The cue ball spot at -375 ends up at
                // 3750.
                ballPositions[i] = new Vector2i(ballPositions[i].X * (-10), ballPositions[i].Y * (-10));
            }

            // yellowBall falls in 2..7 and greenBall in 9..15, so neither can be 8, the black
            // ball's slot.
            int yellowBall = TableManager.RandInt(2, 7);
            int greenBall = TableManager.RandInt(9, 15);
            int maxNumOfBalls = 15;

            // Excludes spots 0, 1, 5, 11 and 15, which are all assigned directly. That leaves
            // eleven entries, and the loop draws exactly eleven: five for i in 2..7 other than
            // yellowBall, and six for i in 9..15 other than greenBall.
            List<int> allowedFields = new List<int> { 2,3, 4, 6, 7, 8, 9, 10, 12, 13, 14 };
            
            // Each ball's id is its index in the list, so the ids run 0 to 15.
            ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[0] , BallTypes.White));
            ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[1] , BallTypes.Red));
            for (int i = 2; i <= maxNumOfBalls; i++)
            {
                if (i == yellowBall) { ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[11], BallTypes.Red)); }
                else if (i < 8) { ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[ReturnRandomPosition(allowedFields)], BallTypes.Red)); }
                else if (i == 8) { ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[5], BallTypes.Black)); }
                else if (i == greenBall) { ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[15], BallTypes.Brown)); }
                else if (i > 8) { ballsCreate.Add(new Ball(ballsCreate.Count, ballPositions[ReturnRandomPosition( allowedFields )], BallTypes.Brown)); }
            }

            return ballsCreate.ToArray();
        }

        //-----------------------------------------------------------------------------

        private static int ReturnRandomPosition(List<int> allowedFields)
        {
            if (allowedFields != null)
            {
                // Removes the chosen index so no spot is handed out twice. With one entry left,
                // RandInt(0, 0) returns 0; on an empty list the index access would throw.
                int random = RandInt(0, allowedFields.Count - 1);
                int ballPosition = allowedFields[random];
                allowedFields.RemoveAt(random);

                return ballPosition;
            }
            // With no list there is nothing to draw from, so a warning is logged and spot 0 is
            // returned.
            Logger.WriteWarning("TableManager.ReturnRandomPosition()", "this.allowedFields != null");
		    return 0;
	    }
        #endregion

    }
}
