/*
 * Destroys this component on Awake, leaving its GameObject in place.
 */
using UnityEngine;

namespace BravoTor
{
    public class BravoTorSerialDisplay : MonoBehaviour
    {
        private void Awake()
        {
            Destroy(this);
        }
    }
}
