/*
 * Interfaces that each expose only a get/set indexer: one-dimensional over int, bool or DateTime
 * values, and two- or three-dimensional over int or bool values, leaving storage and index ranges
 * to implementers.
 */
using System;

public interface IPlayerPreferenceArrayInt {
  int this[int index] { get; set; }
}

public interface IPlayerPreferenceArrayBool {
  bool this[int index] { get; set; }
}

public interface IPlayerPreferenceArrayDateTime {
  DateTime this[int index] { get; set; }
}

public interface IPlayerPreferenceArray2DInt {
  int this[int index1, int index2] { get; set; }
}

public interface IPlayerPreferenceArray2DBool {
  bool this[int index1, int index2] { get; set; }
}

public interface IPlayerPreferenceArray3DInt {
  int this[int index1, int index2, int index3] { get; set; }
}

public interface IPlayerPreferenceArray3DBool {
  bool this[int index1, int index2, int index3] { get; set; }
}
