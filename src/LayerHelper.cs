using UnityEngine;

/// <summary>
/// Holds the layer masks set in the scene.
/// </summary>
public class LayerHelper : MonoBehaviour
{
    static LayerHelper _instance = null;
    public static LayerHelper Instance { get { return _instance; } }

    /// <summary>
    /// The layers that the cannon's lines of sight and lasers hit.
    /// </summary>
    public LayerMask bullet_hit_mask;

    public void Awake()
    {
        _instance = this;
    }
}
