using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Maths;                                                                                                                                                                                                                                                                                              

namespace Drarorel.Multiplayer.Tables
{
    /// <summary>
    /// A fixed-size table. It racks its balls as soon as it is built.
    /// </summary>
    public class Table
    {
        #region Vars

        protected int tableWidth;
        protected int tableHeight;
        protected int ballDiameter;
        protected Ball[] balls;

        #endregion

        public Table()
        {
            // The dimensions must be set before CreateBalls, because CreateBalls reads TableWidth
            // and BallDiameter from this instance.
            this.tableHeight = 750;
            this.tableWidth = 1500;
            this.ballDiameter = 50;
            // The balls are racked last. Moving this line above the size assignments would rack
            // them with zero sizes.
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
        public Ball[] Balls
        {
            get
            { return this.balls; }
        }


        #endregion

    }
}
