/*
 * Static extension helpers for pipeline-style calls, 2D rotation, Unity object cleanup, centred
 * grid generation, value matching, membership and range tests, random picks and per-axis vector
 * edits. Coin, GetRandomElement and PickOne share one System.Random field, while RandomVector
 * draws from UnityEngine.Random instead. OffsettedGrid and OffsettedNormalGrid build lazily on
 * Grid, so no cell is computed until the caller iterates. Every Match overload picks the first
 * matching pair in argument order.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public static class UtilityExtensions
    {
        static readonly System.Random random = new System.Random();

        #region pipe like
        /// <summary>
        /// Next(0, 10) yields 0 to 9, so 5 to 9 give true: five of ten outcomes, an even chance,
        /// drawn anew on each access.
        /// </summary>
        public static bool Coin => random.Next(0, 10) >= 5;


        /// <summary>
        /// Runs the action for its side effects and returns the same reference so calls can be
        /// chained.
        /// </summary>
        public static T _A<T>(this T target, Action<T> operation) where T : class
        {
            operation.Invoke(target);
            return target;
        }
        public static R _F<T,R>(this T target, Func<T,R> func)
        {
            return func.Invoke(target);
        }
        #endregion
        #region vector
        /// <summary>
        /// Positive degrees rotate counter-clockwise, e.g. (1,0) by 90 gives about (0,1); v is a
        /// struct copy, so the caller's vector is untouched.
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees) {
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
     
        // Originals are cached because v.x is overwritten before v.y is computed from it.
        float tx = v.x;
        float ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);
        return v;
	}
        #endregion
    #region list

        public static List<T> ClearUnityObjectList<T>(this List<T> list) where T:UnityEngine.Object
        {
            // Unity destroys objects at the end of the frame, so they still exist right after this
            // call even though the list is empty.
            list.ForEach(a=>GameObject.Destroy(a));
            list.Clear();
            return list;
        }
        public static void ClearGameobjects<T>(this List<T> list) where T :Component
        {
            // Destroys each component's whole GameObject, taking its sibling components with it.
            list.ForEach(a=>GameObject.Destroy(a.gameObject));
            list.Clear();
            
        }
        /// <summary>
        /// Yields column by column: for 2 by 2 the order is (0,0), (0,1), (1,0), (1,1); zero or
        /// negative sizes yield nothing.
        /// </summary>
        public static IEnumerable<Vector2Int> Grid(int x, int y)
        {
            for (int ix = 0; ix < x; ix++)
            {
                for (int iy = 0; iy < y; iy++)
                {
                    yield return new Vector2Int(ix, iy);
                }
            }
        }
        public static IEnumerable<Vector2> OffsettedGrid(int x, int y)
        {
            // Centres the grid on the origin using integer division plus a half-cell shift for
            // even counts: x=3 gives -1, 0, 1 and x=4 gives -1.5, -0.5, 0.5, 1.5.
            return Grid(x,y).Select(v=>new Vector2(v.x - x/2 + (x%2==0?.5f:0f), v.y - y/2 + (y%2==0?.5f:0f)) );
        }
        public static IEnumerable<Vector2> OffsettedNormalGrid(int x, int y)
        {
            // Divides the centred coordinates by (n-1)/2 so the outer cells land on -1 and 1; x=4
            // gives -1, -1/3, 1/3, 1.
            return Grid(x, y).Select(v => new Vector2(((v.x - x / 2 + (x % 2 == 0 ? .5f : 0f)) / ((x - 1f) / 2f)), ((v.y - y / 2 + (y % 2 == 0 ? .5f : 0f)) / ((y - 1f) / 2f))));
        }
        #endregion
        #region switch

        public static R Match<T, R>(this T value, params (T option, R representation)[] options)
             => options.FirstOrDefault(x => x.option.Equals(value)).representation;
        public static R Match<T, R>(this T value, IEnumerable<(T option, R representation)> options)
             => options.FirstOrDefault(x => x.option.Equals(value)).representation;
        /// <summary>
        /// Returns defaultValue on a miss, telling it apart from a match whose representation is
        /// itself default; the options are scanned twice, by Any and then First.
        /// </summary>
        public static R Match<T, R>(this T value, R defaultValue, params (T option, R representation)[] options)
        {
            if (!options.Any(x => x.option.Equals(value)))
                return defaultValue;
            return options.First(x => x.option.Equals(value)).representation;
        }
        public static R Match<T, R>(this T value,IEnumerable<(Predicate<T> option, R representation)> options)
              => options.FirstOrDefault(x => x.option.Invoke(value)).representation;
        public static R Match<T, R>(this T value, R defaultValue, params (Predicate<T> option, R representation)[] options)
        {
            // A matched predicate is invoked once by Any and again by First.
            if (!options.Any(x => x.option.Invoke(value)))
                return defaultValue;
            return options.First(x => x.option.Invoke(value)).representation;
        }
        #endregion
        #region ranges, lists

        public static bool In<T>(this T value, params T[] candidates)
        {
            if (candidates == null) return false;
            // Static Equals compares a null value with null candidates without throwing.
            return candidates.Any(x => Equals(x, value));
        }
        public static bool In<T>(this T value, IEnumerable<T> candidates)
        {
            if (candidates == null) return false;
            return candidates.Any(x => Equals(x, value));
        }
        public static bool In<T>(this T value, params (T min, T max)[] ranges) where T: IComparable
        {
            if (ranges == null) return false;
            // Ranges are half-open, min inclusive and max exclusive: 5.In((0,5)) is false,
            // 5.In((5,10)) is true.
            return ranges.Any(x => value.CompareTo(x.min)>=0 && value.CompareTo(x.max)<0);
        }
        public static T GetRandomElement<T>(this IReadOnlyList<T> source)
        {
            // Draws an index in [0, Count), so the list needs at least one element to have a valid
            // index.
            return source[random.Next(0, source.Count)];
        }
        public static T PickOne<T>(params T[] items)
        {
            return items.GetRandomElement();
        }
        #endregion
        #region vectorz
        public static UnityEngine.Vector3 X(this UnityEngine.Vector3 src, float value)
        {
            // src is already a copy, so only the returned vector has the new x, e.g. pos.X(0f).
            var nv = src;
            nv.x = value;
            return nv;
        }
        public static UnityEngine.Vector3 Y(this UnityEngine.Vector3 src, float value)
        {
            var nv = src;
            nv.y = value;
            return nv;
        }
        public static UnityEngine.Vector3 Z(this UnityEngine.Vector3 src, float value)
        {
            var nv = src;
            nv.z = value;
            return nv;
        }
        public static UnityEngine.Vector3 X(this UnityEngine.Vector3 src, Func<float,float> op)
        {
            var nv = src;
            // Applies op to the current x, e.g. v.X(a => a * 2) doubles it.
            nv.x = op.Invoke(src.x);
            return nv;
        }
        public static UnityEngine.Vector3 Y(this UnityEngine.Vector3 src, Func<float,float> op)
        {
            var nv = src;
            nv.y = op.Invoke(src.y);
            return nv;
        }
        public static UnityEngine.Vector3 Z(this UnityEngine.Vector3 src, Func<float,float> op)
        {
            var nv = src;
            nv.z = op.Invoke(src.z);
            return nv;
        }
        public static Vector3 XYtoXZ(this Vector2 src) 
        {
            return new Vector3(src.x, 0f, src.y);
        }
        public static Vector3 XYtoXZ(this Vector3 src)
        {
            // Takes this vector's x and y, drops its z, and moves y into the z slot.
            return new Vector3(src.x, 0f, src.y);
        }
        public static Vector2 XZtoXY(this Vector3 src) 
        {
            return new Vector2(src.x, src.z);
        }
        public static Vector3 toXV3(this float src) => new Vector3(src, 0f, 0f);
        public static Vector3 toYV3(this float src) => new Vector3(0f, src, 0f);
        public static Vector3 toZV3(this float src) => new Vector3(0f, 0f, src);
        /// <summary>
        /// Each component lies in [-max, max].
        /// </summary>
        public static Vector3 RandomVector(float max = 1f) => RandomVector(-max, max);
        public static Vector3 RandomVector(float min, float max)=> new Vector3(UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max));

        /// <summary>
        /// Curve over normalized time that rises from 0 at f=0 to 1 at f=0.5 and back to 0 at f=1;
        /// for power 2 and f=0.25, 2*(0.5-0.25)=0.5 squared gives 0.25.
        /// </summary>
        public static Func<float,float> NormalizedTimeToBounce(this float power) => f=> Mathf.Pow(2f * (0.5f - Mathf.Abs(f-0.5f)),power);
		#endregion
      
        public static float PowKeepSign(this float f, float power)
        {
		    // Raises the magnitude and restores the sign so fractional powers work on negatives:
		    // -4 with power 0.5 gives -2.
		    return Mathf.Sign(f)*Mathf.Pow(Mathf.Abs(f),power);
        }
    }
