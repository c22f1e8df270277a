// Stand-in for UnityEngine: the colour, maths and random number helpers that the mod calls.
namespace UnityEngine
{
    public record struct Color(float r, float g, float b, float a = 1f);

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);

        public static float Min(float a, float b) => a < b ? a : b;
    }

    public static class Random
    {
        static readonly System.Random random = new();

        /// <summary>A whole number from min up to, but not including, max.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }
}
