/*
 * Scrolls the ground by moving the material's main texture offset along negative x at half of
 * m_ScrollingSpeed per second. At speed 1 the offset is -2 after 4 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class ScrollingPlane : MonoBehaviour
{
    [SerializeField]
    private float m_ScrollingSpeed = 1.0f;
    Vector2 m_TextureOffset = Vector2.zero;
    Material m_GroundMaterial;

    // Use this for initialization
    void Start()
    {
        // Reading .material gives this renderer its own material copy, so the offset does not
        // change other objects that share the asset.
        m_GroundMaterial = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        m_TextureOffset.x -= Time.deltaTime * m_ScrollingSpeed / 2.0f;
        m_GroundMaterial.SetTextureOffset("_MainTex", m_TextureOffset);
    }
}
