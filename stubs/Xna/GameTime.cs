// A stand-in for the XNA Framework's GameTime.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        private TimeSpan mTotalGameTime;
        private TimeSpan mElapsedGameTime;

        /// <summary>
        /// Drops both real-time arguments, which XNA keeps as TotalRealTime and ElapsedRealTime.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            mTotalGameTime = totalGameTime;
            mElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get { return mTotalGameTime; } }
        public TimeSpan ElapsedGameTime { get { return mElapsedGameTime; } }
    }
}
