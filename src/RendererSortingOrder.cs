/*
 * Applies the inspector's sorting_order to this object's Renderer once, on Awake.
 */
using UnityEngine;

public class RendererSortingOrder : MonoBehaviour
{
    public int sorting_order;

    public void Awake()
    {
        var renderer = GetComponent<Renderer>();
        renderer.sortingOrder = sorting_order;
    }
}
