/*
 * Provides indexed player settings in one, two and three dimensions. Each is stored either as one
 * preference key per element or packed into a single binary file per key. The unpacked classes
 * build an element key such as name[i] or name[i,j] through key_ and read and write it through
 * GetInt, SetInt and the like, saving after every set. The packed classes keep a dictionary that
 * is loaded lazily from the file and marked dirty on each set. The whole dictionary is then
 * written once, when PluginScript.Instance.onLateUpdate fires. Packed reads of elements absent
 * from the file fall back to the unpacked per-element key and then to defaultValue.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public abstract class PlayerPreferenceArrayRoot : PlayerPreferenceRoot {
  /// <summary>
  /// Builds per-element keys from the base key with no spaces: for key "lvl", key_(3) gives
  /// "lvl[3]", key_(1,2) gives "lvl[1,2]" and key_(1,2,3) gives "lvl[1,2,3]".
  /// </summary>
  protected string key_(int index) { return key + "[" + index + "]"; }
  protected string key_(int index1, int index2) { return key + "[" + index1 + "," + index2 + "]"; }
  protected string key_(int index1, int index2, int index3) { return key + "[" + index1 + "," + index2 + "," + index3 + "]";}
}

public abstract class PlayerPreferenceArrayPackedRoot : PlayerPreferenceArrayRoot {
  /// <summary>
  /// Set by the first Save and cleared by WriteFile; while it is true, further Saves do nothing, so
  /// many sets before the event fires cost one subscription and one file write.
  /// </summary>
  public bool dirty = false;

  /// <summary>
  /// Each key gets its own file: for example, key "lvl" maps to lvl.data under
  /// Application.persistentDataPath.
  /// </summary>
  public string filename { get {
    return Path.Combine(Application.persistentDataPath, $"{key}.data");
  } }

  protected abstract void WriteFile();

  /// <summary>
  /// Defers the write to PluginScript.Instance.onLateUpdate instead of writing on every set; the
  /// dirty check keeps WriteFile from being subscribed twice in one round.
  /// </summary>
  protected void Save() {
    if(dirty) return;
    dirty = true;
    PluginScript.Instance.onLateUpdate += WriteFile;
  }
}

[Serializable]
public class PlayerPreferenceArrayIntPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArrayInt {
  /// <summary>
  /// The no-op initial handler lets the setter invoke onchange without a null check.
  /// </summary>
  public event Action<int, int> onchange = (index, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public int defaultValue;
  /// <summary>
  /// Holds every element read from the file plus every element set since; it stays null until the
  /// first get or set calls ReadFile.
  /// </summary>
  private Dictionary<int, int> cached;
  
  /// <summary>
  /// The layout is one 0 byte, then 8-byte records of a 4-byte index and a 4-byte value in
  /// BitConverter's machine byte order. For {3: 7} on a little-endian machine the file is 0,
  /// 3,0,0,0, 7,0,0,0 (9 bytes); the loop reads at i = 1 and stops at i = 9. A missing file or a
  /// first byte other than 0 gives an empty dictionary.
  /// </summary>
  private Dictionary<int, int> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<int, int>();
      for(var i = 1; i < bytes.Length; i += 8) {
        var index = System.BitConverter.ToInt32(bytes, i);
        var val = System.BitConverter.ToInt32(bytes, i + 4);
        newd[index] = val;
      }
      return newd;
    }
    return new Dictionary<int, int>();
  }

  /// <summary>
  /// Unsubscribes first so the event runs this once per Save round, then rewrites the whole file
  /// from cached in the dictionary's enumeration order.
  /// </summary>
  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    // The leading 0 byte is the marker ReadFile checks before parsing records.
    bytes.Add(0);
    foreach(var kv in cached) {
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Value));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  /// <summary>
  /// The lookup order is the cached dictionary, then the per-element key that
  /// PlayerPreferenceArrayInt writes, then defaultValue through GetInt.
  /// </summary>
  private int get(int index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    return GetInt(crypt, key_(index), defaultValue);
  }

  public int this[int index] {
    get {
      return get(index);
    }
    set {
      // The cache is loaded first so that WriteFile, which writes only what cached holds, keeps
      // the elements already on disk.
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      // Raised on every set, even when the value is unchanged, and before the file is written.
      onchange(index, value);
    }
  }
}

[Serializable]
public class PlayerPreferenceArrayBoolPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArrayBool {
  public event Action<int, bool> onchange = (index, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public bool defaultValue;
  private Dictionary<int, bool> cached;
  
  /// <summary>
  /// Uses the same layout as the int version, but each record is 5 bytes: a 4-byte index and one
  /// boolean byte, which GetBytes writes as 1 or 0 and ToBoolean reads as true for any nonzero
  /// byte.
  /// </summary>
  private Dictionary<int, bool> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<int, bool>();
      for(var i = 1; i < bytes.Length; i += 5) {
        var index = System.BitConverter.ToInt32(bytes, i);
        var val = System.BitConverter.ToBoolean(bytes, i + 4);
        newd[index] = val;
      }
      return newd;
    }
    return new Dictionary<int, bool>();
  }

  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    bytes.Add(0);
    foreach(var kv in cached) {
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Value));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  /// <summary>
  /// Falls back to the per-element key through GetBool when the index was never cached.
  /// </summary>
  private bool get(int index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    return GetBool(crypt, key_(index), defaultValue);
  }

  public bool this[int index] {
    get {
      return get(index);
    }
    set {
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      onchange(index, value);
    }
  }
}

[Serializable]
public class PlayerPreferenceArrayDateTimePackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArrayDateTime {
  public event Action<int, DateTime> onchange = (index, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public SerDateTime defaultValue;
  private Dictionary<int, DateTime> cached;
  
  /// <summary>
  /// Uses 12-byte records: an index, then SerDateTime's i1 and i2, which together carry the
  /// DateTime through o.d. One SerDateTime is reused for every record; DateTime is a value type, so
  /// each o.d stored in newd is a copy.
  /// </summary>
  private Dictionary<int, DateTime> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<int, DateTime>();
      var o = new SerDateTime();
      for(var i = 1; i < bytes.Length; i += 12) {
        var index = System.BitConverter.ToInt32(bytes, i);
        o.i1 = System.BitConverter.ToInt32(bytes, i + 4);
        o.i2 = System.BitConverter.ToInt32(bytes, i + 8);
        newd[index] = o.d;
      }
      return newd;
    }
    return new Dictionary<int, DateTime>();
  }

  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    bytes.Add(0);
    // Assigning o.d fills i1 and i2, which are then written after the index in the same order
    // ReadFile expects.
    var o = new SerDateTime();
    foreach(var kv in cached) {
      o.d = kv.Value;
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key));
      bytes.AddRange(System.BitConverter.GetBytes(o.i1));
      bytes.AddRange(System.BitConverter.GetBytes(o.i2));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  private DateTime get(int index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    // The fallback reads the index's own key.i1 and key.i2, as the unpacked settings store them.
    return (new SerDateTime {
      i1 = GetInt(crypt, key_(index) + ".i1", defaultValue.i1),
      i2 = GetInt(crypt, key_(index) + ".i2", defaultValue.i2)
    }).d;
  }

  public DateTime this[int index] {
    get {
      return get(index);
    }
    set {
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      onchange(index, value);
    }
  }
}

[Serializable]
public class PlayerPreferenceArray2DIntPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArray2DInt {
  public event Action<int, int, int> onchange = (index1, index2, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k) => a(); }
  public int defaultValue;
  /// <summary>
  /// Keys are TupleCollection pairs, so cache hits depend on TupleCollection's Equals and
  /// GetHashCode.
  /// </summary>
  private Dictionary<TupleCollection<int, int>, int> cached;
  
  /// <summary>
  /// Uses 12-byte records: index1, index2, then the int value, each 4 bytes, after the leading 0
  /// byte.
  /// </summary>
  private Dictionary<TupleCollection<int, int>, int> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<TupleCollection<int, int>, int>();
      for(var i = 1; i < bytes.Length; i += 12) {
        var i1 = System.BitConverter.ToInt32(bytes, i);
        var i2 = System.BitConverter.ToInt32(bytes, i + 4);
        var index = new TupleCollection<int, int>(i1, i2);
        var val = System.BitConverter.ToInt32(bytes, i + 8);
        newd[index] = val;
      }
      return newd;
    }
    return new Dictionary<TupleCollection<int, int>, int>();
  }

  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    bytes.Add(0);
    foreach(var kv in cached) {
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f1));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f2));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Value));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  private int get(int index1, int index2) {
    return get(new TupleCollection<int, int>(index1, index2));
  }

  /// <summary>
  /// On a cache miss this reads key_(f1, f2), such as "lvl[1,2]", which is the key
  /// PlayerPreferenceArray2DInt writes.
  /// </summary>
  private int get(TupleCollection<int, int> index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    return GetInt(crypt, key_(index.f1, index.f2), defaultValue);
  }

  public int this[int index1, int index2] {
    get {
      return get(index1, index2);
    }
    set {
      // A fresh TupleCollection is built for the cache key, while onchange receives the two plain
      // indices.
      TupleCollection<int, int> index = new TupleCollection<int, int>(index1, index2);
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      onchange(index1, index2, value);
    }
  }
}
[Serializable]
public class PlayerPreferenceArray3DBoolPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArray3DBool {
  public event Action<int, int, int, bool> onchange = (index1, index2, index3, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k, l) => a(); }
  public bool defaultValue;
  private Dictionary<TupleCollection<int, int, int>, bool> cached;
  
  /// <summary>
  /// Uses 13-byte records: three 4-byte indices, then one boolean byte.
  /// </summary>
  private Dictionary<TupleCollection<int, int, int>, bool> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<TupleCollection<int, int, int>, bool>();
      for(var i = 1; i < bytes.Length; i += 13) {
        var i1 = System.BitConverter.ToInt32(bytes, i);
        var i2 = System.BitConverter.ToInt32(bytes, i + 4);
        var i3 = System.BitConverter.ToInt32(bytes, i + 8);
        var index = new TupleCollection<int, int, int>(i1, i2, i3);
        var val = System.BitConverter.ToBoolean(bytes, i + 12);
        newd[index] = val;
      }
      return newd;
    }
    return new Dictionary<TupleCollection<int, int, int>, bool>();
  }

  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    bytes.Add(0);
    foreach(var kv in cached) {
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f1));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f2));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f3));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Value));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  private bool get(int index1, int index2, int index3) {
    return get(new TupleCollection<int, int, int>(index1, index2, index3));
  }

  private bool get(TupleCollection<int, int, int> index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    // The fallback reads the "lvl[i,j,k]" key that PlayerPreferenceArray3DBool stores as 1 or 0.
    return GetBool(crypt, key_(index.f1, index.f2, index.f3), defaultValue);
  }

  public bool this[int index1, int index2, int index3] {
    get {
      return get(index1, index2, index3);
    }
    set {
      TupleCollection<int, int, int> index = new TupleCollection<int, int, int>(index1, index2, index3);
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      onchange(index1, index2, index3, value);
    }
  }
}
[Serializable]
public class PlayerPreferenceArray2DBoolPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArray2DBool {
  public event Action<int, int, bool> onchange = (index1, index2, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k) => a(); }
  public bool defaultValue;
  private Dictionary<TupleCollection<int, int>, bool> cached;
  
  /// <summary>
  /// Uses 9-byte records: two 4-byte indices, then one boolean byte.
  /// </summary>
  private Dictionary<TupleCollection<int, int>, bool> ReadFile() {
    var bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
    if(bytes != null && bytes[0] == 0) {
      var newd = new Dictionary<TupleCollection<int, int>, bool>();
      for(var i = 1; i < bytes.Length; i += 9) {
        var i1 = System.BitConverter.ToInt32(bytes, i);
        var i2 = System.BitConverter.ToInt32(bytes, i + 4);
        var index = new TupleCollection<int, int>(i1, i2);
        var val = System.BitConverter.ToBoolean(bytes, i + 8);
        newd[index] = val;
      }
      return newd;
    }
    return new Dictionary<TupleCollection<int, int>, bool>();
  }

  protected override void WriteFile() {
    if(!dirty) return;
    PluginScript.Instance.onLateUpdate -= WriteFile;
    dirty = false;
    var bytes = new List<byte>();
    bytes.Add(0);
    foreach(var kv in cached) {
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f1));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Key.f2));
      bytes.AddRange(System.BitConverter.GetBytes(kv.Value));
    }
    File.WriteAllBytes(filename, bytes.ToArray());
  }

  private bool get(int index1, int index2) {
    return get(new TupleCollection<int, int>(index1, index2));
  }

  private bool get(TupleCollection<int, int> index) {
    if(cached == null) cached = ReadFile();
    if(cached.ContainsKey(index)) return cached[index];
    return GetBool(crypt, key_(index.f1, index.f2), defaultValue);
  }

  public bool this[int index1, int index2] {
    get {
      return get(index1, index2);
    }
    set {
      TupleCollection<int, int> index = new TupleCollection<int, int>(index1, index2);
      if(cached == null) cached = ReadFile();
      cached[index] = value;
      Save();
      onchange(index1, index2, value);
    }
  }
}

/// <summary>
/// Stores each element under its own key; every read goes to GetInt with no cache.
/// </summary>
[Serializable]
public class PlayerPreferenceArrayInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArrayInt {
  public event Action<int, int> onchange = (index, val) => {};
  public event Action<int, int> onwillchange = (index1, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public int defaultValue;
  public int this[int index] {
    get {
      return GetInt(crypt, key_(index), defaultValue);
    }
    set {
      // onwillchange fires before SetInt, so a handler reading the element still gets the old
      // value; Save(crypt) then runs on every set.
      onwillchange(index, value);
      SetInt(crypt, key_(index), value);
      Save(crypt);
      onchange(index, value);
    }
  }
}
[Serializable]
public class PlayerPreferenceArrayFloat : PlayerPreferenceArrayRoot {
  public event Action<int, float> onchange = (index, val) => {};
  public event Action<int, float> onwillchange = (index1, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public int defaultValue;
  public float this[int index] {
    get {
      return GetFloat(crypt, key_(index), defaultValue);
    }
    set {
      onwillchange(index, value);
      SetFloat(crypt, key_(index), value);
      Save(crypt);
      onchange(index, value);
    }
  }
}

/// <summary>
/// Writes keys like "lvl[1,2]", the same keys the packed 2D int fallback reads.
/// </summary>
[Serializable]
public class PlayerPreferenceArray2DInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArray2DInt {
  public event Action<int, int, int> onchange = (index1, index2, val) => {};
  public event Action<int, int, int> onwillchange = (index1, index2, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k) => a(); }
  public int defaultValue;
  public int this[int index1, int index2] {
    get {
      return GetInt(crypt, key_(index1, index2), defaultValue);
    }
    set {
      // onwillchange fires before the store changes and onchange after Save(crypt).
      onwillchange(index1, index2, value);
      SetInt(crypt, key_(index1, index2), value);
      Save(crypt);
      onchange(index1, index2, value);
    }
  }
}
[Serializable]
public class PlayerPreferenceArray3DInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArray3DInt {
  public event Action<int, int, int, int> onchange = (index1, index2, index3, val) => {};
  public event Action<int, int, int, int> onwillchange = (index1, index2, index3, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k, l) => a(); }
  public int defaultValue;
  public int this[int index1, int index2, int index3] {
    get {
      // Each read builds a three-index key such as "lvl[1,2,3]" and goes to GetInt.
      return GetInt(crypt, key_(index1, index2, index3), defaultValue);
    }
    set {
      onwillchange(index1, index2, index3, value);
      SetInt(crypt, key_(index1, index2, index3), value);
      Save(crypt);
      onchange(index1, index2, index3, value);
    }
  }
}

[Serializable]
public class PlayerPreferenceArray3DBool : PlayerPreferenceArrayRoot, IPlayerPreferenceArray3DBool {
  public event Action<int, int, int, bool> onchange = (index1, index2, index3, val) => {};
  public event Action<int, int, int, bool> onwillchange = (index1, index2, index3, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j, k, l) => a(); }
  public bool defaultValue;
  public bool this[int index1, int index2, int index3] {
    get {
      return GetBool(crypt, key_(index1, index2, index3), defaultValue);
    }
    set {
      onwillchange(index1, index2, index3, value);
      // Bools are stored as 1 or 0 through SetInt and read back through GetBool on the same key.
      SetInt(crypt, key_(index1, index2, index3), value ? 1 : 0);
      Save(crypt);
      onchange(index1, index2, index3, value);
    }
  }
}

[Serializable]
public class PlayerPreferenceArrayString : PlayerPreferenceArrayRoot {
  public event Action<int, string> onchange = (index, val) => {};
  public override void addOnChange(Action a) { onchange += (i, j) => a(); }
  public string defaultValue;
  public string this[int index] {
    get {
      return GetString(crypt, key_(index), defaultValue);
    }
    set {
      SetString(crypt, key_(index), value);
      Save(crypt);
      onchange(index, value);
    }
  }
}
