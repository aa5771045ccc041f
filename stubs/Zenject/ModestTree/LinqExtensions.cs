// Stand-in for ModestTree.LinqExtensions (shipped with Zenject): Zipper pairs two sequences of the same length.
using System;
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> Zipper<A, B, T>(this IEnumerable<A> seqA, IEnumerable<B> seqB, Func<A, B, T> func)
        {
            using (IEnumerator<A> a = seqA.GetEnumerator())
            using (IEnumerator<B> b = seqB.GetEnumerator())
            {
                while (true)
                {
                    bool doneA = !a.MoveNext();
                    bool doneB = !b.MoveNext();
                    if (doneA != doneB) throw new Zenject.ZenjectException("Given collections have different length in Zip operator");
                    if (doneA) yield break;
                    yield return func(a.Current, b.Current);
                }
            }
        }
    }
}
