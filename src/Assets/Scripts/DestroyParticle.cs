/*
 * Removes its object one second after its particle system's duration.
 */
using UnityEngine;

public class DestroyParticle : MonoBehaviour
{
    void Start()
    {
        Destroy(this.gameObject, this.GetComponent<ParticleSystem>().duration + 1);
    }

    void Update()
    {
    }
}
