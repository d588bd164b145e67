/*
 * Empty component; its start and update methods do nothing.
 */
using UnityEngine;

public class NewGlyphButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
