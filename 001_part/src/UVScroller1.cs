using UnityEngine;
using System;

/**
 * UVScroller scrolls the main texture of the backdrop water horizontally over time.
 *
 * When the material's shader is supported, the depth texture of the
 * main camera is turned on as well.
 */
[Serializable]
public partial class UVScroller1 : MonoBehaviour
{
    public UVScroller1()
    {
        scrollSpeed = 0.1f;
    }

    public virtual void Update()
    {
        if (this.renderer.material.shader.isSupported)
        {
            // OR keeps any depth modes already set on the camera.
            Camera.main.depthTextureMode = Camera.main.depthTextureMode | DepthTextureMode.Depth;
        }
        // Offset grows with elapsed time and is never reset; at speed 0.1, ten seconds gives
        // offset 1.0, one full texture width.
        float offset = Time.time * scrollSpeed;
        this.renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }

    public virtual void Main() { }
}
