/*
 * Handles trigger contacts of the princess's feet. Objects tagged "CanHurt" hurt her when she is
 * not already in a hurt phase. Objects tagged "Item" and named Seed, Tooth or Silk go to her
 * inventory, with Silk becoming Threads. Items with other names are ignored.
 */
using UnityEngine;

public class Princess_Foots : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "CanHurt")
        {
            if (Princess.Instance.hurtPhase == Princess.HurtPhase.None)
                Princess.Instance.DoHurted(collision.transform.position);
        }
        else if (collision.tag == "Item")
        {
            if (collision.gameObject.name == "Seed")
                Princess.Instance.Take(Item.Seed);
            else if (collision.gameObject.name == "Tooth")
                Princess.Instance.Take(Item.Tooth);
            else if (collision.gameObject.name == "Silk")
                Princess.Instance.Take(Item.Threads);
        }
    }
}
