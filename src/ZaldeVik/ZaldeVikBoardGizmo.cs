/*
 * Draws a board mesh pair for a linked ZaldeVikCamera in both edit and play mode. Update and
 * OnDrawGizmos both call Draw, because Graphics.DrawMesh renders only for the current frame. Draw
 * reads the draw flag from the camera and creates missing black border and gray surface materials.
 * When the flag is set, Draw builds the board matrix from the camera's origin, world offset and
 * world scale. ZaldeVikCamera.OnDrawGizmos creates this object and sets m_ARCamera.
 */
using UnityEngine;

namespace ZaldeVik
{
[ExecuteInEditMode]
public class ZaldeVikBoardGizmo : MonoBehaviour
{
    /// <summary>
    /// Source of the draw flag, origin settings and world offset. Draw does nothing while this is
    /// null.
    /// </summary>
    public ZaldeVikCamera m_ARCamera = null;
    /// <summary>
    /// Overwritten from the camera's m_bDrawBoardGizmo on every Draw call.
    /// </summary>
    public bool draw = false;
    public Vector3 translation = Vector3.zero;
    public Quaternion orientation = Quaternion.identity;
    public float scale = 1.0f;

    // For now, we're just going to use these default meshes. What would be ideal is a way to query the underlying
    // SDK for the ZaldeVik boards they are using.
    public Mesh meshBorder = null;
    public Mesh meshSurface = null;
    public Material matBorder = null;
    public Material matSurface = null;

    /// <summary>
    /// Unity calls Reset from the inspector's Reset command and when the component is first added.
    /// </summary>
    void Reset()
    {
        m_ARCamera = null;
        draw = false;
        translation = Vector3.zero;
        orientation = Quaternion.identity;
        scale = 1.0f;
        meshBorder = null;
        meshSurface = null;
        matBorder = null;
        matSurface = null;
    }
    
    void OnEnable () 
    {
    }
    
    void Update () 
    {
        Draw();
    }
    
    void OnDrawGizmos ()
    {
        Draw();
    }
    
    private void Draw()
    {
        if (m_ARCamera == null)
        {
            return;
        }

        // The camera's flag wins over any inspector value set here.
        draw = m_ARCamera.m_bDrawBoardGizmo;
        if ( matBorder == null || matSurface == null )
        {
            Shader shader = Shader.Find("Legacy Shaders/Diffuse");
            
            if (matBorder == null)
            {
                matBorder = new Material(shader);
                // HideAndDontSave keeps the generated material out of the hierarchy and out of
                // saved scenes.
                matBorder.hideFlags = HideFlags.HideAndDontSave;
                matBorder.color = Color.black;            
            }
            
            if (matSurface == null)
            {
                matSurface = new Material(shader);
                matSurface.hideFlags = HideFlags.HideAndDontSave;
                matSurface.color = Color.gray;
            }
        } 
        
        if (draw)
        {

            Vector3 originTranslation = Vector3.zero;
            Quaternion originRotation = Quaternion.identity;


            // for now, always set this, even if it's identity (rather than doing nothing so we don't inadvertently transform the board based on a previous transform
            if (m_ARCamera.m_OriginTransform != null)
            {
                if (m_ARCamera.m_bUseOriginTranslation)
                {
                    originTranslation = m_ARCamera.m_OriginTransform.position;
                }

                // Only the enabled axes keep their angle. An origin at (10, 45, 0) with only Y
                // enabled gives (0, 45, 0).
                Vector3 vOriginEulerAngles = m_ARCamera.m_OriginTransform.rotation.eulerAngles;
                Vector3 vAxes = Vector3.zero;
                if (m_ARCamera.m_bUseOriginRotationX) {vAxes.x = vOriginEulerAngles.x;}
                if (m_ARCamera.m_bUseOriginRotationY) {vAxes.y = vOriginEulerAngles.y;}
                if (m_ARCamera.m_bUseOriginRotationZ) {vAxes.z = vOriginEulerAngles.z;}

                originRotation = Quaternion.Euler(vAxes);
            }
            
            Matrix4x4 OriginMatrix = Matrix4x4.TRS(originTranslation, originRotation, Vector3.one);

            // get world offset
            Vector3 vWorldTranslation = m_ARCamera.m_vWorldTranslation;
            Quaternion qWorldRotation = Quaternion.Euler(m_ARCamera.m_vWorldRotation);
            // Reciprocal of the camera's world scale: a scale of 0.1 enlarges the board meshes ten
            // times.
            float flWorldScale = 1.0f / m_ARCamera.m_flWorldScale;

            Matrix4x4 SceneMatrix = Matrix4x4.TRS(-vWorldTranslation, qWorldRotation, Vector3.one);
            Matrix4x4 WorldScaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * flWorldScale);

            // Rotates the meshes -90 degrees about X before the world offset is applied.
            Matrix4x4 TableFromScene = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(-90, 0, 0), Vector3.one);

            // The rightmost matrix applies first to mesh vertices: scale, then table rotation,
            // then world offset, then origin.
            Matrix4x4 transformMatrix = OriginMatrix* SceneMatrix * TableFromScene * WorldScaleMatrix;


            if (meshBorder != null)
            {
                // Submitted on layer 0 for the current frame only, so the call must repeat every
                // frame.
                Graphics.DrawMesh(meshBorder, transformMatrix, matBorder, 0);
            }

            if (meshSurface != null)
            {
                Graphics.DrawMesh(meshSurface, transformMatrix, matSurface, 0);
            }
        }
    }

    
}

}
