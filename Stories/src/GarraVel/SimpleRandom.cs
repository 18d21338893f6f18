/*
 * Produces pseudo-random ints with a linear congruential step on a small modulus, usable directly
 * or through IRandom, whose boxed seed must be an int.
 */
using System;
namespace GarraVel
{
    public class SimpleRandom : IRandom
    {
        private const int IntMaxMinusOne = 2147483646;
        private const long Modulus = 233280;
        private const long Multiplier = 9301;
        private const long Step = 49297;
        private const long RandomMaxValue = 233279;
        private int _seed;

        public SimpleRandom()
            : this((int)DateTime.UtcNow.Ticks)
        { }

        public SimpleRandom(int seed)
        {
            SetSeed(seed);
        }

        public int Next()
        {
            _seed = (int) ((_seed*Multiplier + Step)%Modulus); // (_seed * 9301 + 49297) % 233280
            // After a step the state lies in 0..233279 and is scaled onto 0..2147483646: state
            // 233279 maps exactly to 2147483646, so Next yields at most 233280 distinct values.
            return (int)(((long)_seed * IntMaxMinusOne) / RandomMaxValue);
        }

        object IRandom.GetSeed()
        {
            return _seed;
        }

        void IRandom.SetSeed(object value)
        {
            SetSeed((int)value);
        }

        public int GetSeed()
        {
            return _seed;
        }

        public void SetSeed(int value)
        {
            if (value < 0) value = -value;
            _seed = value;
        }
    }
}
