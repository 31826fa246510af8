/*
 * Each time it is enabled, moves its object last among its siblings.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour
{
    void OnEnable() => transform.SetAsLastSibling();
}
