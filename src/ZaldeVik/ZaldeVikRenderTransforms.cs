using UnityEngine;

namespace ZaldeVik
{
/// <summary>
/// One eye's projection frustum and view matrix, as the glasses report them.
/// </summary>
[System.Serializable]
public struct ZaldeVikRenderTransforms
{
    public Matrix4x4 m_ProjectionFrustum;
    public Matrix4x4 m_ViewMatrix;
}
}
