/*
 * Provides two matrix helpers. GizmoDrawFrustum unprojects the eight corners of the clip-space
 * cube through the inverse view-projection and draws the twelve edges as gizmo lines. Frustum
 * builds an off-center perspective matrix with the near plane at z = -1 and the far plane at z =
 * +1.
 */
using UnityEngine;

namespace ZaldeVik
{
public class Utils
{
    public static void GizmoDrawFrustum(Matrix4x4 view, Matrix4x4 projection)
    {
        // The inverse maps clip coordinates back to world space, and MultiplyPoint does the divide
        // by w.
        Matrix4x4 viewProjInverse = (projection * view).inverse;
        
        // z = -1 is the near plane and z = +1 the far plane.
        Vector3 nlb = viewProjInverse.MultiplyPoint(new Vector3(-1.0f, -1.0f, -1.0f));
        Vector3 nlt = viewProjInverse.MultiplyPoint(new Vector3(-1.0f,  1.0f, -1.0f));
        Vector3 nrt = viewProjInverse.MultiplyPoint(new Vector3( 1.0f,  1.0f, -1.0f));
        Vector3 nrb = viewProjInverse.MultiplyPoint(new Vector3( 1.0f, -1.0f, -1.0f));
        
        Vector3 flb = viewProjInverse.MultiplyPoint(new Vector3(-1.0f, -1.0f,  1.0f));
        Vector3 flt = viewProjInverse.MultiplyPoint(new Vector3(-1.0f,  1.0f,  1.0f));
        Vector3 frt = viewProjInverse.MultiplyPoint(new Vector3( 1.0f,  1.0f,  1.0f));
        Vector3 frb = viewProjInverse.MultiplyPoint(new Vector3( 1.0f, -1.0f,  1.0f));
        
        Gizmos.DrawLine(nlb, nlt);
        Gizmos.DrawLine(nlt, nrt);
        Gizmos.DrawLine(nrt, nrb);
        Gizmos.DrawLine(nrb, nlb);
        
        Gizmos.DrawLine(flb, flt);
        Gizmos.DrawLine(flt, frt);
        Gizmos.DrawLine(frt, frb);
        Gizmos.DrawLine(frb, flb);
        
        Gizmos.DrawLine(nlb, flb);
        Gizmos.DrawLine(nlt, flt);
        Gizmos.DrawLine(nrt, frt);
        Gizmos.DrawLine(nrb, frb);
    }
    
    public static Matrix4x4 Frustum(float L,float R,float B,float T,float n,float f)
    {
        // A new Matrix4x4 is all zeros, so every entry not set below stays zero.
        Matrix4x4 proj = new Matrix4x4();

        // Frustum(-0.1, 0.1, -0.1, 0.1, 0.1, 10) gives [0,0] = [1,1] = 1, [0,2] = [1,2] = 0, [2,2]
        // ≈ -1.0202 and [2,3] ≈ -0.202.
        proj[ 0, 0 ] = 2.0f*n/(R-L);
        proj[ 1, 1 ] = 2.0f*n/(T-B);
        proj[ 0, 2 ] = (R+L)/(R-L);
        proj[ 1, 2 ] = (T+B)/(T-B);
        proj[ 2, 2 ] = -(f+n)/(f-n);
        proj[ 2, 3 ] = -(2*f*n)/(f-n);
        // Row 3 copies -z into w, so the later divide by w applies perspective.
        proj[ 3, 2 ] = -1;
        proj[ 3, 3 ] = 0;

        return proj;
    }
}
}
