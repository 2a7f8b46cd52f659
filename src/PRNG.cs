/*
 * Routes game randomness through one shared System.Random, so that reseeding it makes every helper
 * below repeat the same sequence. The generator is created unseeded on first use unless SetSeed
 * has already replaced it.
 */
using UnityEngine;

public class PRNG
{
    public static int originalSeed;

    static System.Random m_random;

    static System.Random random
    {
        get 
        {
            if (m_random == null)
            {
                m_random = new System.Random();
            }
            return m_random;
        }
    }

    /// <summary>
    /// Replaces the generator outright, so the sequence restarts from this seed.
    /// </summary>
    public static void SetSeed(int a_seed)
    {
        m_random = new System.Random(a_seed);
    }

    public static int Next()
    {
        return random.Next();
    }

    public static int Next(int a_Maximum)
    {
        return random.Next(a_Maximum);
    }

    public static int Next(int a_Minimum, int a_Maximum)
    {
        return random.Next(a_Minimum, a_Maximum);
    }

    public static float Range(float a_Minimum, float a_Maximum)
    {
        return (float)(random.NextDouble() * (a_Maximum - a_Minimum) + a_Minimum);
    }

    /// <summary>
    /// NextDouble lies in [0, 1) and the cast truncates, so Range(2, 5) scales to [2, 5) and
    /// returns 2, 3 or 4.
    /// </summary>
    public static int Range(int a_Minimum, int a_Maximum)
    {
        return (int)(random.NextDouble() * (a_Maximum - a_Minimum) + a_Minimum);
    }

    public static Vector2 insideUnitCircle
    {
        get
        {
            float angle = Mathf.PI * 2 * (float)random.NextDouble();

            // The sum of two uniform values lies in [0, 2); folding values above 1 gives a radius
            // density proportional to r, so points are uniform over the circle.
            float randomPoint = (float)random.NextDouble() + (float)random.NextDouble();
            float radius = randomPoint > 1 ? 2 - randomPoint : randomPoint;

            return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
        }
    }

    public static float value
    {
        get
        {
            return (float)random.NextDouble();
        }
    }

    public static Quaternion rotation
    {
        get
        {
            // Uniformly distributed unit quaternion built from three uniform values.
            float u1 = value;
            float u2 = Mathf.PI * 2 * value;
            float u3 = Mathf.PI * 2 * value;
            // Because a² + b² = (1 − u1) + u1 = 1, and each pair is a sine and a cosine of one
            // angle, the quaternion below always has unit length.
            float a = Mathf.Sqrt(1f - u1);
            float b = Mathf.Sqrt(u1);
            return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
        }
    }
}
