using System;
using UnityEngine;

/// <summary>
/// Base of the typed preferences: a key in PlayerPrefs and the helpers that read and write it.
/// crypt is handed to every helper; values are stored as they are.
/// </summary>
[Serializable]
public abstract class PlayerPreferenceRoot {
  public string key;
  public object crypt;
  // Set once the value has been read from the store.
  [NonSerialized] public bool initialized;

  public abstract void addOnChange(Action a);

  protected static int GetInt(object p_crypt, string p_key, int p_default) {
    return PlayerPrefs.GetInt(p_key, p_default);
  }

  protected static void SetInt(object p_crypt, string p_key, int p_value) {
    PlayerPrefs.SetInt(p_key, p_value);
  }

  // Bools are stored as ints, 1 for true.
  protected static bool GetBool(object p_crypt, string p_key, bool p_default) {
    return PlayerPrefs.GetInt(p_key, p_default ? 1 : 0) == 1;
  }

  protected static float GetFloat(object p_crypt, string p_key, float p_default) {
    return PlayerPrefs.GetFloat(p_key, p_default);
  }

  protected static void SetFloat(object p_crypt, string p_key, float p_value) {
    PlayerPrefs.SetFloat(p_key, p_value);
  }

  protected static string GetString(object p_crypt, string p_key, string p_default) {
    return PlayerPrefs.GetString(p_key, p_default);
  }

  protected static void SetString(object p_crypt, string p_key, string p_value) {
    PlayerPrefs.SetString(p_key, p_value);
  }

  protected static bool HasKey(object p_crypt, string p_key) {
    return PlayerPrefs.HasKey(p_key);
  }

  protected static void Save(object p_crypt) {
    PlayerPrefs.Save();
  }
}
