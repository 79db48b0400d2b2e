/*
 * Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class DestroyCounter : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
