using System;

/// <summary>
/// A DateTime as its ticks, also split into two ints for int-only stores: i1 holds the high
/// 32 bits and i2 the low 32 bits. Setting any of d, longval, i1 or i2 updates the others.
/// </summary>
[Serializable]
public class SerDateTime {
  private long ticks_;

  public long longval {
    get { return ticks_; }
    set { ticks_ = value; }
  }

  public int i1 {
    get { return (int)(ticks_ >> 32); }
    set { ticks_ = ((long)value << 32) | (ticks_ & 0xFFFFFFFFL); }
  }

  public int i2 {
    get { return unchecked((int)ticks_); }
    set { ticks_ = (ticks_ & ~0xFFFFFFFFL) | (uint)value; }
  }

  // Ticks outside DateTime's range (e.g. a half-written pair) read as the nearest valid date.
  public DateTime d {
    get {
      if(ticks_ < DateTime.MinValue.Ticks) return DateTime.MinValue;
      if(ticks_ > DateTime.MaxValue.Ticks) return DateTime.MaxValue;
      return new DateTime(ticks_);
    }
    set { ticks_ = value.Ticks; }
  }
}
