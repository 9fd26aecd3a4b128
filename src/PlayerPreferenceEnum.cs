/*
 * Enum player setting stored as the member's int value under key.
 */
using System;
using UnityEngine;

public abstract class PlayerPreferenceEnumRoot : PlayerPreferenceRoot {
}

[Serializable]
public class PlayerPreferenceEnum<E> : PlayerPreferenceEnumRoot {
  public event Action<E> onchange = (_) => {};
  public override void addOnChange(Action a) { onchange += (_) => a(); }
  public string defaultValue;
  private E val_;
  public E val {
    get {
      if(!initialized) {
        // defaultValue is a member name passed to Enum.Parse on the first read, so it must name a
        // member of E.
        val_ = (E) Enum.ToObject(typeof(E), GetInt(crypt, key, Convert.ToInt32(System.Enum.Parse(typeof(E), defaultValue))));
        initialized = true;
      }
      return val_;
    }
    set {
      // Each set writes, saves and raises onchange, even when the value is unchanged.
      val_ = value;
      initialized = true;
      SetInt(crypt, key, Convert.ToInt32(val_));
      Save(crypt);
      if(onchange != null) onchange(val_);
    }
  }
}
