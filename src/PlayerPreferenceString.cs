/*
 * String player setting read once into val_ and written through SetString.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerPreferenceString : PlayerPreferenceRoot {
  public event Action<string> onchange = (i) => {};
  public override void addOnChange(Action a) { onchange += (i) => a(); }
  public string defaultValue = "";
  private string val_;
  public string val {
    get {
      if(!initialized) {
        val_ = GetString(crypt, key, defaultValue);
        initialized = true;
      }
      return val_;
    }
    set {
      // Setting an equal value after initialization skips the write, Save and onchange.
      if(initialized && val_.Equals(value)) return;
      val_ = value;
      initialized = true;
      SetString(crypt, key, val_);
      Save(crypt);
      onchange(val_);
    }
  }
}
