/*
 * Movement constants for the player: running and rolling speeds, two jump profiles, shrink and
 * expand settings, the death zone offset and the gap between accepted inputs.
 */
namespace PastRoller
{
    class PlayerConfig
    {
        //Run
        public const float Speed = 30.0f;
        public const float RollingSpeed = 15.0f;

        //Jump
        public const float JumpSpeed = 36.0f;
        public const float JumpHeight = 5.0f;
        public const float JumpSmooth = 30.0f;

       
        /// <summary>
        /// The high jump is larger than the normal jump on all three values: speed 45 against 36,
        /// height 9 against 5, smooth 38 against 30.
        /// </summary>
        public const float HighJumpSpeed = 45.0f;
        public const float HighJumpHeight = 9.0f;
        public const float HighJumpSmooth = 38.0f;

        //Shrink
        public const float ShrinkSpeed = 50.0f;
        public const float ShrinkSteps = 8.0f;
        public const float ShrinkScale = 0.9f;
        
        //Expand
        public const float ExpandSpeed = 75.0f;
        public const float ExpandSteps = 8.0f;
        public const float ExpandScale = 1.07f;

        // Death zone
        public const float DeathZoneOffset = 5f;

        // Intervalles pour éviter des appuis multiples
        public const float InputGap = 0.2f;
    }
}
