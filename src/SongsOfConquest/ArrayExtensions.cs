using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Unity.Mathematics;

namespace SongsOfConquest
{
  public static class ArrayExtensions
  {
    /// <summary>
    /// Return a string which contains the elements of the array in format: "elem1, elem2, elem3, ..."
    /// </summary>
    public static string ToCompiledString(this string[] list)
    {
      StringBuilder result = new StringBuilder();
      for (int i = 0, length = list.Length; i < length; i++)
      {
        result.Append(list[i].ToString());

        if (i < length - 1)
        {
          result.Append(", ");
        }
      }

      return result.ToString();
    }

    /// <summary>
    /// Splits the given enumerable into chunks of equal size using the provided chunk size.
    /// Returns a List of Arrays containing the chunks.
    /// </summary>
    public static List<T[]> AsChunks<T>(IEnumerable<T> source, int chunkMaxSize) =>
      AsChunksInternal<T>(source.ToArray(), chunkMaxSize).ToList();

    /// <summary>
    /// Yields arrays of at most chunkMaxSize, with the last one possibly shorter. For example 7
    /// items with size 3 give chunks of 3, 3 and 1, and an empty source gives no chunks.
    /// </summary>
    private static IEnumerable<T[]> AsChunksInternal<T>(T[] source, int chunkMaxSize)
    {
      int pos = 0;
      int sourceLength = source.Length;

      do
      {
        // A chunkMaxSize of zero gives a size of zero and ends the sequence. A negative value
        // would make Array.Copy throw.
        int chunkSize = Math.Min(pos + chunkMaxSize, sourceLength) - pos;
        if (chunkSize == 0)
        {
          yield break;
        }

        T[] result = new T[chunkSize];

        Array.Copy(source, pos, result, 0, chunkSize);
        pos += chunkSize;

        yield return result;
      } while (pos < sourceLength);
    }

    /// <summary>
    /// Returns indices in ascending order. Equals handles null elements and null search values.
    /// </summary>
    public static IEnumerable<int> FindAllIndicesOf<T>(this T[] values, T valueToFind) =>
      values
        .Select((b, i) => Equals(b, valueToFind) ? i : -1)
        .Where(i => i != -1);

    /// <summary>
    /// Returns a random element from an array using System.Random
    /// </summary>
    public static T Random<T>(this T[] elements)
    {
      if (elements.Length == 0)
      {
        throw new InvalidOperationException("Cannot fetch a random element from an empty array");
      }

      // A new unseeded Random is created on every call.
      var random = new System.Random();
      int index = random.Next(elements.Length);
      return elements[index];
    }

    /// <summary>
    /// Determines a random element using System.Random with a seed.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public static T Random<T>(this T[] elements, uint seed)
    {
      if (elements.Length == 0)
      {
        throw new InvalidOperationException("Cannot fetch a random element from an empty array");
      }

      // A seed of zero is raised to 1, so seeds 0 and 1 pick the same element. Seeds above
      // int.MaxValue wrap to negative values when cast to int.
      seed = math.max(1U, seed);

      // Use System random instead of UnityEngine random, mainly to avoid warnings when used in jobs.
      var random = new System.Random((int) seed);
      int index = random.Next(elements.Length);

      return elements[index];
    }

    /// <summary>
    /// The random struct is passed by value, so the caller's state does not advance and repeated
    /// calls with the same value return the same element.
    /// </summary>
    public static T Random<T>(this T[] elements, Unity.Mathematics.Random random)
    {
      if (elements.Length == 0)
      {
        throw new InvalidOperationException("Cannot fetch a random element from an empty array");
      }

      int index = random.NextInt(0, elements.Length);

      return elements[index];
    }
  }
}
