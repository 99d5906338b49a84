using UnityEngine;
using System.Collections.Generic;

//Extensions for generic List class.
public static class ListExtentions 
{
    
    //Shuffles the list. (Unity has Random.Shuffle[], but no shuffling for Lists!)
    //Uses the Knuth (Fisher-Yates) shuffling algorithm http://en.wikipedia.org/wiki/Fisher%E2%80%93Yates_shuffle
    public static void Shuffle<T>(this List<T> List)
    {
        // A null list is ignored. Lists of 0 or 1 items stay as they are.
        if(List != null)
        {
            int n = List.Count;
            while(n > 1)
            {
                n -= 1;
                // The upper bound of the integer Range is exclusive, so k runs from 0 to n
                // inclusive, giving an unbiased shuffle.
                int k = UnityEngine.Random.Range(0, n + 1);
                T value = List[k];
                List[k] = List[n];
                List[n] = value;
            }
        }
    }
}
