/*
 * Scoring constants for the jump, high jump, shrink and expand markers. Each marker has perfect
 * points, almost points and a margin; shrink and expand also have points per second.
 */
namespace PastRoller
{
    class MarkerConfig
    {
        //Jump
        public const int JumpPerfectPoints = 100;
        /// <summary>
        /// Each almost score is half the perfect one: 50 against 100.
        /// </summary>
        public const int JumpAlmostPoints = 50;
        public const float JumpMargin = 0.7f;

        //HighJump
        public const int HightJumpPerfectPoints = 100;
        public const int HightJumpAlmostPoints = 50;
        public const float HightJumpMargin = 0.75f;

        //Shrink
        public const int ShrinkPerfectPoints = 100;
        public const int ShrinkAlmostPoints = 50;
        public const float ShrinkMargin = 0.7f;
        public const int ShrinkPointsPerSecond = 50;

        //Expand
        public const int ExpandPerfectPoints = 100;
        public const int ExpandAlmostPoints = 50;
        public const float ExpandMargin = 0.7f;
        public const int ExpandPointsPerSecond = 50;
    }
}
