// Part of the stand-in for the XNA Framework 4: the time snapshot passed to Update and Draw.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime() { }
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get; set; }
        public TimeSpan ElapsedGameTime { get; set; }
    }
}
