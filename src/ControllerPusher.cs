/*
 * Pushes any CorgiController that enters this trigger by knockBackForce, but only while detect is
 * on and the collider's layer is in layerMask.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class ControllerPusher : MonoBehaviour
{
    public Vector2 knockBackForce;
    public LayerMask layerMask;
    public bool detect;

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        if (!detect)
        {
            return;
        }

        // OR-ing the layer's bit leaves the mask unchanged only when that bit is already set; for
        // layer 8 the bit is 256.
        if (layerMask != (layerMask | (1 << collision.gameObject.layer)))
        {
            return;
        }

        var controller = collision.GetComponent<CorgiController>();
        if (controller)
        {
            controller.AddForce(knockBackForce);
        }
    }
}
