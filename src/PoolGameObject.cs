using UnityEngine;

/// <summary>
/// An object handed out by Pool. Initialize runs each time it is taken (after Awake, once it is
/// active); Dispose hides it and gives it back. Subclasses overriding either must call base.
/// </summary>
public class PoolGameObject : CachedMonoBehaviour
{
    public bool Disposed { get; private set; }

    public virtual void Initialize()
    {
        Disposed = false;
    }

    public virtual void Dispose()
    {
        Disposed = true;
        gameObject.SetActive(false);
    }
}
