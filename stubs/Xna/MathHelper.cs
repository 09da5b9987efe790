// Part of the stand-in for the XNA Framework 4: MathHelper constants and scalar helpers.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        public static float ToRadians(float degrees) { return degrees * (float)(Math.PI / 180.0); }

        // Reduces an angle to the range (-Pi, Pi].
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, Math.PI * 2.0);
            if (angle <= -Pi) angle += TwoPi;
            else if (angle > Pi) angle -= TwoPi;
            return angle;
        }
    }
}
