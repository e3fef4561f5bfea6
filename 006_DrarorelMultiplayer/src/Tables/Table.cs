/*
 * Describes a pool table of fixed size, the balls racked on it and the area a ball centre may
 * occupy. Construction sets the dimensions first and then asks TableManager.CreateBalls for the
 * balls. CreateBalls reads those dimensions back from this object.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Maths;                                                                                                                                                                                                                                                                                              

namespace Drarorel.Multiplayer.Tables
{
    // The game's global Ball component would hide the simulation ball here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class Table
    {
        /// <summary>
        /// Ball positions are ten times the table units.
        /// </summary>
        private const int POSITION_SCALE = 10;

        #region Vars

        /// <summary>
        /// Set once by the constructor; no member here changes them later.
        /// </summary>
        protected int tableWidth;
        protected int tableHeight;
        protected int ballDiameter;
        /// <summary>
        /// Holds the array that CreateBalls returns. Balls hands out this same array, so changes
        /// made through it reach the table's balls.
        /// </summary>
        protected Ball[] balls;

        #endregion

        public Table()
        {
            this.tableHeight = 750;
            this.tableWidth = 1500;
            this.ballDiameter = 50;
            // Must stay after the three assignments above, because CreateBalls reads TableWidth
            // and BallDiameter from this table while the constructor is still running.
            this.balls = TableManager.CreateBalls(this);
        }

        #region Properties

        //-----------------------------------------------------------------------------
        public int TableWidth
        {
            get
            { return this.tableWidth; }
        }

        //-----------------------------------------------------------------------------
        public int TableHeight
        {
            get
            { return this.tableHeight; }
        }

        //-----------------------------------------------------------------------------
        public int BallDiameter
        {
            get
            { return this.ballDiameter; }
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// The bounds of a ball centre on the cloth: half the table less a ball radius, in the units
        /// of the ball positions (ten per table unit, as TableManager.CreateBalls scales them).
        /// </summary>
        public int InnerMinX
        {
            // The bounds are symmetric about the origin, so each minimum is just the negated
            // maximum.
            get
            { return -this.InnerMaxX; }
        }

        //-----------------------------------------------------------------------------
        public int InnerMaxX
        {
            // With the default 1500 by 750 table and a 50 diameter, this gives (1500 - 50) * 10 /
            // 2 = 7250. InnerMaxY is (750 - 50) * 10 / 2 = 3500.
            get
            { return (this.tableWidth - this.ballDiameter) * POSITION_SCALE / 2; }
        }

        //-----------------------------------------------------------------------------
        public int InnerMinY
        {
            get
            { return -this.InnerMaxY; }
        }

        //-----------------------------------------------------------------------------
        public int InnerMaxY
        {
            get
            { return (this.tableHeight - this.ballDiameter) * POSITION_SCALE / 2; }
        }

        //-----------------------------------------------------------------------------
        public Ball[] Balls
        {
            get
            { return this.balls; }
        }


        #endregion

    }
}
