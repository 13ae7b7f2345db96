using System.Linq;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using PastRoller.Managers;
using PastRoller.SceneEntities;
using sgMotionPlugin;

namespace PastRoller.Game
{
    /// <summary>
    /// At its start time, plays the named animation of the named animation container of the level.
    /// </summary>
    public class AnimationTimeEvent : TimeEvent
    {
        private readonly string _animationObjectName;
        private readonly string _animationName;
        private readonly bool _loop;

        public AnimationTimeEvent(float startTime, float endTime, string animationObjectName, string animationName, bool loop)
            : base(startTime, endTime)
        {
            _animationObjectName = animationObjectName;
            _animationName = animationName;
            _loop = loop;
        }

        public override void OnBeginTimeEvent()
        {
            base.OnBeginTimeEvent();

            // The level may hold no object of that name.
            var container = Application.SunBurn.GetManager<CustomObjectManager2>(true).Find(_animationObjectName) as AnimationContainer;
            if (container == null)
                return;

            foreach (var animation in container.Components.OfType<sgMotionAnimationComponent>())
            {
                animation.PlayAnimation(_animationName, _loop);
            }
        }

        public override void OnProcess(GameTime gameTime)
        {
        }
    }
}
