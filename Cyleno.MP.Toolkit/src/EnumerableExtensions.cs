/*
 * Pairs two sequences element by element into LeftRightTuple values, and wraps a params array as a
 * lazy sequence. The equality comparers use EnumerateCollectionPair but check lengths themselves,
 * because pairing ends as soon as either sequence runs out.
 */
using System;
using System.Collections.Generic;

namespace Cyleno.MP.Toolkit
{
    public struct LeftRightTuple<T>
    {
        private T left;
        private T right;

        public T Left
        {
            get
            {
                return left;
            }
        }

        public T Right
        {
            get
            {
                return right;
            }
        }

        public LeftRightTuple(T l, T r)
        {
            left = l;
            right = r;
        }

        public override string ToString()
        {
            // Null members print as empty text, so the pair ("a", null) renders as "[a,]".
            return new System.Text.StringBuilder()
                .Append('[')
                .Append(((object)Left ?? string.Empty).ToString())
                .Append(',')
                .Append(((object)Right ?? string.Empty).ToString())
                .Append(']')
                .ToString();
        }
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<LeftRightTuple<T>> EnumerateCollectionPair<T>(IEnumerable<T> left, IEnumerable<T> right)
        {
            // Because this is an iterator, these checks run on the first MoveNext, not when the
            // method is called.
            if (left == null)
            {
                throw new ArgumentNullException(nameof(left));
            }

            if (right == null)
            {
                throw new ArgumentNullException(nameof(right));
            }

            IEnumerator<T> leftCollEnumerator = null;
            IEnumerator<T> rightCollEnumerator = null;

            try
            {
                leftCollEnumerator = left.GetEnumerator();
                rightCollEnumerator = right.GetEnumerator();

                // The left enumerator is advanced first. With lengths 3 and 2, two pairs are
                // yielded and the left enumerator has moved once past its last paired item; if the
                // left ends first, the right is not advanced.
                while (leftCollEnumerator.MoveNext() && rightCollEnumerator.MoveNext())
                {
                    yield return new LeftRightTuple<T>(leftCollEnumerator.Current, rightCollEnumerator.Current);
                }
            }
            finally
            {
                // Dispose IEnumerator objects, if there are instantiated earlier
                if (leftCollEnumerator != null)
                {
                    // The finally block also runs when a consumer stops early and disposes the
                    // iterator, so both enumerators are released then too.
                    leftCollEnumerator.Dispose();
                }

                if (rightCollEnumerator != null)
                {
                    rightCollEnumerator.Dispose();
                }
            }
        }

        public static IEnumerable<T> AsEnumerable<T>(params T[] items)
        {
            foreach (var item in items)
            {
                yield return item;
            }
        }
    }
}
