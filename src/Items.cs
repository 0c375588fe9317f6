using UnityEngine;

/// <summary>
/// Declares nothing beyond empty Start and Update, so it has no behaviour.
/// </summary>
public class Items : MonoBehaviour
{

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
