// Stand-in for UniRx.Tuple<T1, T2>: a struct (so `new Tuple<int, int>()` works) with Item1 and Item2.
// It is declared in the GLOBAL namespace on purpose: the game writes a bare `Tuple<...>` in files that import both
// `System` and `UniRx`, and Unity's old profile had no System.Tuple. A global type wins over both imports, so every
// `Tuple` in the game means this struct (the game's `UniRx.Tuple` was changed to `Tuple`).
using System;
using System.Collections.Generic;

[Serializable]
public struct Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>
{
    public T1 Item1 { get; }
    public T2 Item2 { get; }

    public Tuple(T1 item1, T2 item2)
    {
        Item1 = item1;
        Item2 = item2;
    }

    public bool Equals(Tuple<T1, T2> other)
    {
        return EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2);
    }

    public override bool Equals(object obj) { return obj is Tuple<T1, T2> other && Equals(other); }
    public override int GetHashCode() { return HashCode.Combine(Item1, Item2); }
    public override string ToString() { return "(" + Item1 + ", " + Item2 + ")"; }
    public static bool operator ==(Tuple<T1, T2> left, Tuple<T1, T2> right) { return left.Equals(right); }
    public static bool operator !=(Tuple<T1, T2> left, Tuple<T1, T2> right) { return !left.Equals(right); }
}
