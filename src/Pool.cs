using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out instances of the prefabs by name, reusing disposed ones before making new ones.
/// </summary>
public class Pool : MonoBehaviour
{
    static Pool _instance = null;
    public static Pool Instance { get { return _instance; } }

    public List<GameObject> prefabs;

    Dictionary<string, List<PoolGameObject>> _instances = new Dictionary<string, List<PoolGameObject>>();

    public void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The instance is active when returned, and every component of it with an Initialize has run
    /// it; callers place it afterwards.
    /// </summary>
    public PoolGameObject GetInstance(string p_name)
    {
        List<PoolGameObject> instances;
        if (!_instances.TryGetValue(p_name, out instances))
        {
            instances = new List<PoolGameObject>();
            _instances[p_name] = instances;
        }

        PoolGameObject instance = null;
        for (int i = instances.Count - 1; i >= 0; i--)
        {
            // Instances destroyed elsewhere compare equal to null and are forgotten.
            if (instances[i] == null)
                instances.RemoveAt(i);
            else if (instances[i].Disposed)
            {
                instance = instances[i];
                break;
            }
        }

        if (instance == null)
        {
            GameObject prefab = FindPrefab(p_name);
            if (prefab == null)
            {
                Debug.LogError("Pool: no prefab named " + p_name);
                return null;
            }

            // Awake runs here if the prefab is active, otherwise at SetActive below.
            GameObject new_object = Instantiate(prefab) as GameObject;
            instance = new_object.GetComponent<PoolGameObject>();
            if (instance == null)
            {
                Debug.LogError("Pool: prefab " + p_name + " has no PoolGameObject");
                return null;
            }
            instances.Add(instance);
        }

        instance.gameObject.SetActive(true);
        instance.SendMessage("Initialize");
        return instance;
    }

    GameObject FindPrefab(string p_name)
    {
        if (prefabs == null)
            return null;

        for (int i = 0; i < prefabs.Count; i++)
        {
            if (prefabs[i] != null && prefabs[i].name == p_name)
                return prefabs[i];
        }
        return null;
    }
}
