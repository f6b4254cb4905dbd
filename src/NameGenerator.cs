/*
 * Builds random display names by joining words from a fixed list, sometimes adding a number,
 * changing case or wrapping the name in symbols. Name builds one candidate per loop pass and
 * starts over until the result is at most 15 characters. The rare all-'a' name returns early.
 * Names turns Name into an endless lazy sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NameGenerator
{
    static readonly List<string> parts = new List<string>
    {
        "Blue","Green","Red","Yellow","White","Black","Pink","Purple","Cyan",
        "Big","Small",
        "Cat","Dog","Ball","Sphere","Cube","Block","Chunk","Bird","Flower","Cactus","Snow","Giraffe","Lizard","Rock","Bear","Apple","Banana","Chocolate","Duck","Ship","Guy","Gal","Tiger","King","Queen","Princess",
        "Best","Awesome","Super","Hyper","Winner","Pro","Noob","Champion",
    };

    public static string Name()
    {
        string retVal;
        // Any result longer than 15 characters, such as "ChocolateChampion" at 17, is thrown away
        // and a new name is built from scratch.
        do
        {
            // One time in 60 it returns 7 to 12 'a' characters, because the integer upper bound of
            // Range is exclusive. This skips the length check but never exceeds 15.
            if (UnityEngine.Random.Range(0, 60) == 0)
            {
                return new string(Enumerable.Range(0, UnityEngine.Random.Range(7, 13)).Select(x => 'a').ToArray());
            }

            if (UnityEngine.Random.Range(0, 15) == 0)
            {
                retVal = "Player";
            }
            else
            {
                retVal = parts.GetRandomElement();
            }
            var forceRandomNumberSuffix = false;
            var wasSpace = false;
            // Eight times in 10 a second word is added. Within that, three times in 10 a space
            // goes between the two words, and wasSpace is set only in the branch that adds no
            // space.
            if (UnityEngine.Random.Range(0, 10) < 8)
            {
                if (UnityEngine.Random.Range(0, 10) < 3)
                {
                    retVal += " ";
                }
                else
                {
                    wasSpace = true;
                }
                forceRandomNumberSuffix = true;
                retVal += parts.GetRandomElement();
                retVal = retVal.Replace("  ", " ");
            }

            // A number is added when there is no second word, or seven times in 10 when the two
            // words were joined without a space.
            if (!forceRandomNumberSuffix || (wasSpace && UnityEngine.Random.Range(0, 10) < 7))
            {
                switch (UnityEngine.Random.Range(0, 8))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    default:
                        // Four of the eight cases land here. The value runs from 60 to 104, and
                        // modulo 100 it becomes 60..99 or 00..04, padded to two digits, so 102
                        // gives "02".
                        retVal += (UnityEngine.Random.Range(60, 105) % 100).ToString("D2");
                        break;
                    case 4:
                    case 5:
                        retVal += UnityEngine.Random.Range(1, 10).ToString("D1");
                        break;
                    case 6:
                        retVal += UnityEngine.Random.Range(1960, 2005).ToString("D4");
                        break;
                    case 7:
                        retVal += UnityEngine.Random.Range(100, 1000).ToString("D3");
                        break;
                }

                // Clearing wasSpace keeps names that got a number from being wrapped below.
                wasSpace = false;
            }


            if (UnityEngine.Random.Range(0, 15) == 0)
            {
                // One time in 15, each character is capitalised on its own with one-in-three odds.
                // Otherwise, one time in 20, the whole name is uppercased.
                retVal = new string(retVal.Select(x => UnityEngine.Random.Range(0, 3) == 0 ? Char.ToUpper(x) : x).ToArray());
            }
            else if (UnityEngine.Random.Range(0, 20) == 0)
            {
                retVal = retVal.ToUpper();
            }

            // Only joined names with no number and at most 11 characters can be wrapped, so the
            // four characters of xX..Xx still fit in 15. Case 4 leaves the name unchanged.
            if (retVal.Length <= 11 && wasSpace && UnityEngine.Random.Range(0, 10) < 3)
            {
                switch (UnityEngine.Random.Range(0, 5))
                {
                    case 0:
                        retVal = "xX" + retVal + "Xx";
                        break;
                    case 1:
                        retVal = "_" + retVal + "_";
                        break;
                    case 2:
                    case 3:
                        retVal = "#" + retVal;
                        break;
                }
            }
        } while (retVal.Length > 15);

        return retVal;
    }

    /// <summary>
    /// The sequence never ends, so callers must limit it, for example with Take.
    /// </summary>
    public static IEnumerable<string> Names()
    {
        while (true)
        {
            yield return Name();
        }
    }
}
