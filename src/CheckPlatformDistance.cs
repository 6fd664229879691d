/*
 * Empty component: its Start and Update methods do nothing.
 */
using UnityEngine;

public class CheckPlatformDistance : MonoBehaviour
{
    void Start() { }
    void Update() { }
}
