/*
 * Gives this object's renderer its own copy of its shared material with the chosen render queue,
 * so other users of that material keep their queue.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
    Material mMat;

    public int renderQueue = 3000;

    void Start()
    {
        var ren = GetComponent<Renderer>();
        if (ren == null)
        {
            var emitter = GetComponent<ParticleSystem>();
            if (emitter != null) ren = emitter.GetComponent<Renderer>();
        }
 
        if (ren != null)
        {
            mMat = new Material (ren.sharedMaterial);
            mMat.renderQueue = renderQueue;
            ren.material = mMat;
        }
    }

    void OnDestroy()
    {
        // The material copy made in Start is destroyed along with this component.
        if (mMat != null) Destroy(mMat);
    }
}
