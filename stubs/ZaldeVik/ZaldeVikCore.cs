// Stand-in for the glasses' runtime: it hands out the head and eye transforms and the wand's state
// that the host or a test set, and keeps the render key submitted last.
using UnityEngine;

namespace ZaldeVik
{
public class ZaldeVikCore : MonoBehaviour
{
    public Matrix4x4 m_HeadMatrixInv = Matrix4x4.identity;
    public ZaldeVikRenderTransforms m_LeftEye;
    public ZaldeVikRenderTransforms m_RightEye;
    public bool m_bPoseTracked = false;
    public ZaldeVikControllerState m_WandState = new ZaldeVikControllerState();
    public int m_SubmittedRenderKey = -1;

    private int m_NextRenderKey = 0;
    private bool m_bAwake = false;

    void Awake()
    {
        m_LeftEye.m_ViewMatrix = Matrix4x4.identity;
        m_LeftEye.m_ProjectionFrustum = Utils.Frustum(-0.1f, 0.1f, -0.1f, 0.1f, 0.1f, 10.0f);
        m_RightEye = m_LeftEye;
        m_bAwake = true;
    }

    public bool IsInitialized()
    {
        return m_bAwake;
    }

    /// <summary>
    /// Hands out a new render key at each call and returns whether a tracked pose was set.
    /// </summary>
    public bool GetGlassesResults(float near, float far, ref Matrix4x4 headMatrixInv, ref ZaldeVikRenderTransforms left, ref ZaldeVikRenderTransforms right, ref int renderKey)
    {
        renderKey = m_NextRenderKey++;
        if (m_bPoseTracked)
        {
            headMatrixInv = m_HeadMatrixInv;
            left = m_LeftEye;
            right = m_RightEye;
        }
        return m_bPoseTracked;
    }

    public void SubmitFrameRenderResults(int renderKey)
    {
        m_SubmittedRenderKey = renderKey;
    }
}
}
