// Stand-in of the game's API (Vintagestory.API.Util), written from this project's calls.
using System;

namespace Vintagestory.API.Util
{
    public static class ArrayExtensions
    {
        /// <summary>A new array: the array's elements followed by the given ones.</summary>
        public static T[] Append<T>(this T[] array, params T[] elements)
        {
            var result = new T[array.Length + (elements?.Length ?? 0)];
            Array.Copy(array, result, array.Length);
            if (elements != null) Array.Copy(elements, 0, result, array.Length, elements.Length);
            return result;
        }
    }
}
