/*
 * DateTime player setting stored as two ints under key.i1 and key.i2 through SerDateTime, loaded
 * lazily by init.
 */
using UnityEngine;
using System;


[Serializable]
public class PlayerPreferenceDateTime : PlayerPreferenceRoot {
  public event Action<DateTime> onchange = (i) => {};
  public override void addOnChange(Action a) { onchange += (i) => a(); }
  public SerDateTime defaultValue;
  private SerDateTime val_;
  private void init() {
    if(!initialized) {
      if(val_ == null) val_ = new SerDateTime();
      // Only the presence of key.i1 is checked; if it is present, both ints are read, otherwise
      // defaultValue's date is used.
      if(HasKey(crypt, key + ".i1")) {
        val_.i1 = GetInt(crypt, key + ".i1", 0);
        val_.i2 = GetInt(crypt, key + ".i2", 0);
      } else {
        val_.d = defaultValue.d;
      }
      initialized = true;
    }
  }
  public long longval {
    get {
      init();
      return val_.longval;
    }
    set {
      init();
      val_.longval = value;
    }
  }
  public DateTime val {
    get {
      init();
      return val_.d;
    }
    set {
      init();
      val_.d = value;
      initialized = true;
      SetInt(crypt, key + ".i1", val_.i1);
      SetInt(crypt, key + ".i2", val_.i2);
      Save(crypt);
      onchange(val_.d);
    }
  }
}
