/*
 * Boolean player setting stored under key as 1 or 0 and read once into val_.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerPreferenceBool : PlayerPreferenceRoot {
  public event Action<bool> onchange = (i) => {};
  public override void addOnChange(Action a) { onchange += (i) => a(); }
  public bool defaultValue = false;
  private bool val_;
  public bool val {
    get {
      if(!initialized) {
        val_ = GetInt(crypt, key, defaultValue ? 1 : 0) == 1;
        initialized = true;
      }
      return val_;
    }
    set {
      // Setting the current value after initialization skips the write, Save and onchange.
      if(initialized && val_ == value) return;
      val_ = value;
      initialized = true;
      SetInt(crypt, key, val_ ? 1 : 0);
      Save(crypt);
      onchange(val_);
    }
  }
}
