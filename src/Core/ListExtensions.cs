/*
 * Adds ForEach for any sequence; non-arrays are copied to an array first, so the source is
 * enumerated only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BrideLor.Mobile.Core
{
    public static class ListExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
        {
            var listArray = list as T[] ?? list.ToArray();
            for (int i = 0; i < listArray.Length; i++)
                action(listArray[i]);
        }
    }
}
