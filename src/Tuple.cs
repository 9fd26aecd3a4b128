/*
 * Holds three small generic types. The mutable pair's First and Second can be reassigned in place.
 * The immutable pair and triple compare and hash field by field, using each type argument's
 * default equality comparer, so two instances built from equal values find the same dictionary
 * entry.
 */
using System.Collections.Generic;

/// <summary>
/// A mutable pair: entries kept in a list are changed in place.
/// </summary>
public class Tuple<T1, T2>
{
    public Tuple(T1 p_first, T2 p_second)
    {
        First = p_first;
        Second = p_second;
    }

    public T1 First { get; set; }
    public T2 Second { get; set; }
}

/// <summary>
/// An immutable pair compared by value, for use as a dictionary key.
/// </summary>
public class TupleCollection<T1, T2>
{
    public readonly T1 f1;
    public readonly T2 f2;

    public TupleCollection(T1 p_f1, T2 p_f2)
    {
        f1 = p_f1;
        f2 = p_f2;
    }

    public override bool Equals(object p_other)
    {
        TupleCollection<T1, T2> other = p_other as TupleCollection<T1, T2>;
        // Null and any object of another type fail the as cast, so they are unequal, even a
        // TupleCollection with other type arguments.
        if (other == null)
            return false;

        // The default comparer treats two null fields as equal and uses IEquatable when the type
        // provides it.
        return EqualityComparer<T1>.Default.Equals(f1, other.f1)
            && EqualityComparer<T2>.Default.Equals(f2, other.f2);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Unchecked lets overflow wrap rather than throw; for ints (1, 2) the hash is
            // (17*31+1)*31+2 = 16370.
            int hash = 17;
            hash = hash * 31 + EqualityComparer<T1>.Default.GetHashCode(f1);
            hash = hash * 31 + EqualityComparer<T2>.Default.GetHashCode(f2);
            return hash;
        }
    }
}

/// <summary>
/// An immutable triple compared by value, for use as a dictionary key.
/// </summary>
public class TupleCollection<T1, T2, T3>
{
    public readonly T1 f1;
    public readonly T2 f2;
    public readonly T3 f3;

    public TupleCollection(T1 p_f1, T2 p_f2, T3 p_f3)
    {
        f1 = p_f1;
        f2 = p_f2;
        f3 = p_f3;
    }

    public override bool Equals(object p_other)
    {
        TupleCollection<T1, T2, T3> other = p_other as TupleCollection<T1, T2, T3>;
        if (other == null)
            return false;

        return EqualityComparer<T1>.Default.Equals(f1, other.f1)
            && EqualityComparer<T2>.Default.Equals(f2, other.f2)
            && EqualityComparer<T3>.Default.Equals(f3, other.f3);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<T1>.Default.GetHashCode(f1);
            hash = hash * 31 + EqualityComparer<T2>.Default.GetHashCode(f2);
            hash = hash * 31 + EqualityComparer<T3>.Default.GetHashCode(f3);
            return hash;
        }
    }
}
