/*
 * Close destroys the GameObject that carries this component.
 */
using UnityEngine;

public class ClosePopUp : MonoBehaviour
{
    public void Close()
    {
        Destroy(gameObject);
    }
}
