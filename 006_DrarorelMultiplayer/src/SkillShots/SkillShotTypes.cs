using System;

namespace Drarorel.Multiplayer.SkillShots
{
    /// <summary>
    /// Ids for skill shots as shorts. The values go over the wire inside SkillShotScore, so
    /// existing numbers must not be reused or renumbered.
    /// </summary>
    [Serializable]
    public class SkillShotTypes
    {
        //BallPocketed - Gewinn
        //Always 1000 for each ball made
        public const short BallPocketed = 1;
        //Swerve Shot
        //Achieved when the white hits any rail one time and hits the red/pink ball within 1 second after that. 
        public const short SwerveShot = 2;
        //Combo Shot 
        //You complete one Combo shot when you make a red/pink ball within 1 second after you have made a yellow/green/brown ball. 
        //The combo shots are achieved when the player continues to hit red/pink balls within 1 second after making the yellow/
        //green/ brown ball. So in the example of a 2x Combo shot, it means that you have successfully hit a yellow/green/brown 
        //ball and then two red/pink balls back to back within 1 second of each other.
        public const short ComboShot = 3;
        //2x Combo Shot
        public const short KissShot = 4;
        //Kiss Shot 
        //Achieved if the white ball touches one or more red/pink ball along the way and continues to hit one red/pink ball behind.
        public const short MultiBall2x = 5;
        //2x Multiball 
        //Achieved if two balls are being hitten by the white within 0.3 seconds. This means one white ball can either hit a red/
        //pink and then an yellow/green/brown ball or hit two red/pink balls, as long as the second is made within 0.3 seconds 
        //after the first one. You can hit the red/pink and yellow/green/brown balls either the same time or within 0.3 seconds of 
        //each other.    
        public const short KickShot = 6;
        //Kick Shot 
        //Achieved when the white ball first touches the red/pink and then hits the yellow/green/brown ball.
        public const short BankShot = 7;
        //Bank Shot 
        //Achieved when white hits any rail before it hits any ball.
        public const short MultiBall3x = 8;
        //3x Multiball 
        //Same as the 2x Multiball but with 3 balls instead of 2.
        public const short LuckyShot = 9;
        //Lucky Shot 
        //Achieved when a player receives the bonus from a shot that was not meant to be played. For example, a player that wants 
        //to hit the yellow/green/brown ball but happens to place a red/pink ball in a hole as well.   
        public const short BallStreak2x = 10;
        //Streaks are similar to combos in a sense that they are achieved through making balls back to back. The difference is, that 
        //there is no time constraint to make a streak.
        //Factor 2x - 7x 
        //these are given for making consecutive balls in one turn. The first ball gets a bonus of x2, the second x3 and so on.
        public const short BallStreak3x = 11;
        //Streak 3x
        public const short BallStreak4x = 12;
        //Streak 4x
        public const short BallStreak5x = 13;
        //Streak 5x
        public const short BallStreak6x = 14;
        //Streak 6x
        public const short BallStreak7x = 15;
        //Streak 7x
        //Frame Won 
        //Achieved when a player is ahead on points and the player on the table hits all black balls into the holes ending the frame.    
        public const short FrameWon = 16;
        //Frame Won
        public const short FramePrefect = 17;
        //Frame Prefect 
        //Same as the Frame Won, with the difference, that the player that ends the frame by hitting all black balls into holes also is 
        //somehow entitled for the Prefect Streak.  
    }
}
