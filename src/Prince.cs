/*
 * Places the prince where StartZone reports and puts the princess 4 units beside him, toward x =
 * 0. When the princess enters his trigger, each item she carries reveals one of his parts: seed
 * shows the eyes, threads the hands and tooth the crown. Her slots are then emptied. Once all
 * three parts are shown, the GameOver scene loads. He registers his renderer for Y-based draw
 * order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Prince : MonoBehaviour
{
    public SpriteRenderer Crown;
    public SpriteRenderer Hands;
    public SpriteRenderer Eyes;

    private SpriteRenderer r;

    private void Awake()
    {
        r = GetComponent<SpriteRenderer>();

        StartZone.OnPrinceStart += (Vector3 p) =>
        {
            transform.position = p;
            // A prince right of x = 0 is mirrored, and the princess goes toward the centre. For
            // example, a prince at x = 6 puts her at x = 2, and a prince at x = -3 puts her at x =
            // 1.
            if (transform.position.x > 0)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            float shiftX = transform.position.x > 0 ? -4 : 4;
            Princess.Instance.transform.position = new Vector3(transform.position.x + shiftX, transform.position.y, transform.position.z);
        };
    }

    private void Start()
    {
        Gameplay.RegisterForDrawingOrder(r, () => transform.position.y);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject == Princess.Instance.gameObject)
        {
            // Mark those items, that princess has, as active
            Item[] princessGift = new Item[2];
            princessGift[0] = Princess.Instance.ItemPrimary;
            princessGift[1] = Princess.Instance.ItemSecondary;

            // The callback fires only when she carries at least one item; with both slots empty,
            // nothing is given.
            if (princessGift[0] != Item.Empty || princessGift[1] != Item.Empty)
            {
                Gameplay.Instance.OnPrinceFix();
            }

            // Parts stay enabled after she leaves, so the three items can be delivered over
            // several visits.
            for (int i = 0; i < princessGift.Length; i++)
            {
                Item item = princessGift[i];
                if (item == Item.Seed)
                    Eyes.enabled = true;
                else if (item == Item.Threads)
                    Hands.enabled = true;
                else if (item == Item.Tooth)
                    Crown.enabled = true;
            }

            // Princess shouldn't have any items
            Princess.Instance.ItemPrimary = Item.Empty;
            // These setters also update the UI item texts, but they do not raise OnLostItem.
            Princess.Instance.ItemSecondary = Item.Empty;

            if (Eyes.enabled && Hands.enabled && Crown.enabled)
                SceneManager.LoadScene("GameOver");
        }
    }
}
