/*
 * Looks up its own Transform and Rigidbody2D once in Awake and keeps them in fields that hide the
 * inherited members; subclasses overriding Awake must call base.Awake.
 */
using UnityEngine;

public class CachedMonoBehaviour : MonoBehaviour
{
    [System.NonSerialized]
    public Transform transform;

    [System.NonSerialized]
    public Rigidbody2D rigidbody2D;

    public virtual void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }
}
