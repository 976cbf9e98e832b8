/*
 * Drives a stereo camera from ZaldeVikCore glasses tracking. OnEnable starts a submission
 * coroutine and, once the core is ready, caches default frustums, eye and head matrices and the
 * table/scene axis swap. ZaldeVikTrackingUpdate runs on Update and FixedUpdate. It pulls head and
 * eye matrices from the core and divides their translations by the world scale. It then
 * re-expresses them in scene axes through the world offset and origin, and writes the stereo
 * matrices and head pose to the Camera. At each end of frame, SubmitRender hands the core the
 * latest render key. m_bInit gates both paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace ZaldeVik
{
[RequireComponent(typeof(Camera))]
public class ZaldeVikCamera : MonoBehaviour
{
    // provide way to transfrom the origin of the scene
    public Transform m_OriginTransform = null;
    public bool m_bUseOriginTranslation = false;
    public bool m_bUseOriginRotationX = false;
    public bool m_bUseOriginRotationY = false;
    public bool m_bUseOriginRotationZ = false;

    /// <summary>
    /// Camera that receives the stereo matrices. RequireComponent keeps one on this object.
    /// </summary>
    private Camera m_FinalCamera = null;

    // projection matrix
    public float m_flNear = 0.01f;
    /// <summary>
    /// Passed to the core with each tracking query and also applied as the camera's clip planes.
    /// </summary>
    public float m_flFar = 50.0f;

    // cache
    public ZaldeVikRenderTransforms m_LeftRenderTransforms;
    public ZaldeVikRenderTransforms m_RightRenderTransforms;
    /// <summary>
    /// Both cache arrays stay null until OnEnable succeeds, and the tracking path reads them only
    /// after that.
    /// </summary>
    private Matrix4x4[] m_CachedProjectionFrustum = null;
    private Matrix4x4[] m_CachedEyeMatrix = null;
    private Matrix4x4 m_CachedHeadMatrix = Matrix4x4.identity;

    /// <summary>
    /// Tracked translations are divided by this value, so smaller values spread the head and eyes
    /// further apart in the scene.
    /// </summary>
    public float m_flWorldScale = 0.1f;
    public Vector3 m_vWorldTranslation = Vector3.zero;
    public Vector3 m_vWorldRotation = Vector3.zero;

    //glasses tracking
    public Matrix4x4 m_HeadMatrixInv = Matrix4x4.identity;
    /// <summary>
    /// Stays -1 until the core assigns a key through GetGlassesResults. That value is then
    /// submitted each frame.
    /// </summary>
    public int m_RenderKey = -1;
    public bool m_bTrackingValid = false;

    // internal
    private bool m_bInit = false;

    // glasses gizmos
    public bool m_bDrawBoardGizmo = false;
    private ZaldeVikBoardGizmo m_BoardGizmo = null;

    // matrices
    public Matrix4x4 ViewFromScene = Matrix4x4.identity;
    public Matrix4x4 SceneFromTable = Matrix4x4.identity;
    public Matrix4x4 HeadInTable= Matrix4x4.identity;
    /// <summary>
    /// Index 0 holds the left eye and index 1 the right, matching the render transforms and
    /// SetCameraMatrices.
    /// </summary>
    private Matrix4x4[] EyeInTable = new Matrix4x4[ 2 ];
    public Matrix4x4 TableFromScene = Matrix4x4.identity;
    public Matrix4x4 Scene = Matrix4x4.identity;
    public Matrix4x4 Origin = Matrix4x4.identity;
    public Matrix4x4 HeadInScene = Matrix4x4.identity;
    private Matrix4x4[] EyeInScene = new Matrix4x4[ 2 ];

    private Matrix4x4[] m_ViewMatrix = new Matrix4x4[ 2 ];
    private Matrix4x4[] m_ProjectionMatrix = new Matrix4x4[ 2 ];

    public Matrix4x4 HeadInSceneInv = Matrix4x4.identity;
    public Matrix4x4[] EyeInSceneInv = new Matrix4x4[ 2 ];

    public Vector3 m_HeadPosition = Vector3.zero;
    public Quaternion m_HeadOrientation = Quaternion.identity;
    public Vector3[] m_EyePosition = new Vector3[ 2 ];
    public Quaternion[] m_EyeOrientation = new Quaternion[ 2 ];
    
    /// <summary>
    /// Fixed vertical field of view, applied on every tracking update.
    /// </summary>
    private float m_flFov = 70.0f;

    protected virtual void Awake() {}

    protected virtual void OnEnable()
    {
        // Deactivating the object stops its coroutines and Start runs only once, so the submission
        // loop starts on every enable. It is started by name, so renaming SubmitRender breaks this
        // call without a compile error.
        StartCoroutine("SubmitRender");

        // If the core is missing or not ready here, m_bInit stays false. Tracking and submission
        // then do nothing until the component is enabled again.
        ZaldeVikCore core = GuaranteedSingletonComponent<ZaldeVikCore>.Instance;
        if (core == null || !core.IsInitialized())
        {
            return;
        }
        
        if(m_FinalCamera == null)
        {
            m_FinalCamera = GetComponent<Camera>();
            if(m_FinalCamera == null)
            {
                m_FinalCamera = gameObject.AddComponent<Camera>();
            }
        }

        m_CachedProjectionFrustum = new Matrix4x4[2];
        m_CachedProjectionFrustum[0] = Utils.Frustum(-0.1f,0.1f,-0.1f,0.1f,0.1f,10.0f);
        m_CachedProjectionFrustum[1] = Utils.Frustum(-0.1f,0.1f,-0.1f,0.1f,0.1f,10.0f);
        m_CachedEyeMatrix = new Matrix4x4[2];
        // Eye matrices start from the camera's current view and the head from this transform, so
        // the camera keeps its placement before tracking arrives.
        m_CachedEyeMatrix[0] = m_FinalCamera.worldToCameraMatrix;
        m_CachedEyeMatrix[1] = m_FinalCamera.worldToCameraMatrix;
        m_CachedHeadMatrix = transform.worldToLocalMatrix;

        ViewFromScene = Matrix4x4.identity;
        // Negating the z row turns scene space into Unity's view convention, where the camera
        // looks down -Z.
        ViewFromScene[2, 2] = -1;

        // create coordinate transform between scene and table coordinate frames.
        // scene has -Y pointing "up" and -Z pointing forward.
        // table has +Y pointing up and -Z pointing forward.
        SceneFromTable = Matrix4x4.identity;
        // These entries swap the Y and Z axes, so table (0, 1, 0) becomes scene (0, 0, 1). A swap
        // is its own inverse, so TableFromScene ends up equal to SceneFromTable.
        SceneFromTable[1, 1] = 0.0f;
        SceneFromTable[1, 2] = 1.0f;
        SceneFromTable[2, 1] = 1.0f;
        SceneFromTable[2, 2] = 0.0f;

        // invert to get the reverse transform
        TableFromScene = SceneFromTable.inverse;

        m_bInit = true;
    }

    protected virtual void OnDrawGizmos()
    {
        if (m_bDrawBoardGizmo)
        {
            if (m_BoardGizmo == null)
            {
                // The gizmo prefab is created once and hidden from the scene, then linked back to
                // this camera. Clearing m_bDrawBoardGizmo later keeps the instance but stops its
                // drawing.
                GameObject goBoardGizmo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ZaldeVikBoardGizmo"));
                goBoardGizmo.hideFlags = HideFlags.HideAndDontSave;
                m_BoardGizmo = goBoardGizmo.GetComponent<ZaldeVikBoardGizmo>();
                m_BoardGizmo.m_ARCamera = this;
            }
        }
    }

    protected virtual void OnDisable()
    {
        // Disabling only the component leaves coroutines running, so the loop is stopped here and
        // OnEnable starts exactly one again.
        StopCoroutine("SubmitRender");

        // Only the flag is cleared; OnEnable rebuilds the caches.
        if (IsInitialized())
        {
            m_bInit = false;
        }
    }

    /// <summary>
    /// FixedUpdate can run zero or several times per frame, and Update runs once more, so tracking
    /// may be refreshed several times in one frame.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        ZaldeVikTrackingUpdate();
    }

    protected virtual void Update()
    {
        ZaldeVikTrackingUpdate();
    }

    protected virtual void OnPreRender() {}
    
    private IEnumerator SubmitRender()
    {
        // A single WaitForEndOfFrame instance is reused so each loop pass does not allocate.
        WaitForEndOfFrame cachedWaitForEndOfFrame = new WaitForEndOfFrame();
        while (true)
        {
            // Resumes after all cameras have rendered the frame, so the submitted results belong
            // to it.
            yield return cachedWaitForEndOfFrame;

            ZaldeVikCore core = GuaranteedSingletonComponent<ZaldeVikCore>.Instance;

            if (core == null)
            {
                continue;
            }
            if (!core.IsInitialized())
            {
                continue;
            }
            if (!IsInitialized())
            {
                continue;
            }

            core.SubmitFrameRenderResults(m_RenderKey);
        }
    }

    public virtual bool IsInitialized()
    {
        return m_bInit;
    }

    public virtual void ZaldeVikTrackingUpdate()
    {
        ZaldeVikCore core = GuaranteedSingletonComponent<ZaldeVikCore>.Instance;
        if (core == null)
        {
            return;
        }
        if (!core.IsInitialized())
        {
            return;
        }
        if (!IsInitialized())
        {
            return;
        }

		// Refreshes the inverse head matrix, both eye transforms and the render key by reference,
		// and reports whether tracking is valid.
		m_bTrackingValid = core.GetGlassesResults(m_flNear, m_flFar, ref m_HeadMatrixInv, ref m_LeftRenderTransforms, ref m_RightRenderTransforms, ref m_RenderKey);
        
        // When tracking is invalid, the last valid matrices, or the OnEnable defaults, are reused
        // below.
        if (m_bTrackingValid)
        {
            m_CachedProjectionFrustum[0] = m_LeftRenderTransforms.m_ProjectionFrustum;
            m_CachedEyeMatrix[0] = m_LeftRenderTransforms.m_ViewMatrix;
            m_CachedProjectionFrustum[1] = m_RightRenderTransforms.m_ProjectionFrustum;
            m_CachedEyeMatrix[1] = m_RightRenderTransforms.m_ViewMatrix;
            m_CachedHeadMatrix = m_HeadMatrixInv;
        }
        
        // Update table Transform
        // Placed here to always be updated, tracking valid or not.
        if (m_OriginTransform != null)
        {
            Vector3 vOriginTranslation = Vector3.zero;
            Vector3 vAxes = Vector3.zero;

            if (m_bUseOriginTranslation)
            {
                vOriginTranslation = m_OriginTransform.position;
            }

            Vector3 vOriginEulerAngles = m_OriginTransform.rotation.eulerAngles;
            if (m_bUseOriginRotationX) { vAxes.x = vOriginEulerAngles.x; }
            if (m_bUseOriginRotationY) { vAxes.y = vOriginEulerAngles.y; }
            if (m_bUseOriginRotationZ) { vAxes.z = vOriginEulerAngles.z; }

            Origin.SetTRS(vOriginTranslation, Quaternion.Euler(vAxes), Vector3.one);
        }

        Scene.SetTRS(m_vWorldTranslation, Quaternion.Euler(m_vWorldRotation), Vector3.one);

        // Only the translation column is scaled. With a world scale of 0.1, a head 0.5 units from
        // the table ends up 5 scene units away.
        HeadInTable = m_CachedHeadMatrix;
        HeadInTable[0, 3] /= m_flWorldScale;
        HeadInTable[1, 3] /= m_flWorldScale;
        HeadInTable[2, 3] /= m_flWorldScale;

        // The SceneFromTable … TableFromScene pair re-expresses the head matrix in scene axes. The
        // inverses of the world offset and origin are then applied on the right.
        HeadInScene = SceneFromTable * HeadInTable * TableFromScene * Scene.inverse * Origin.inverse;
        // get inverse of Head
        HeadInSceneInv = HeadInScene.inverse;

        // The inverse takes head space to scene space. The origin gives the head position, and the
        // mapped forward and up vectors give its rotation.
        m_HeadPosition = HeadInSceneInv.MultiplyPoint(Vector3.zero);
        m_HeadOrientation = Quaternion.LookRotation(HeadInSceneInv.MultiplyVector(Vector3.forward), HeadInSceneInv.MultiplyVector(Vector3.up));
        

        for (int ii = 0; ii < 2; ++ii)
        {
            EyeInTable[ ii ] = m_CachedEyeMatrix[ ii ];
            EyeInTable[ ii ][ 0, 3 ] /= m_flWorldScale;
            EyeInTable[ ii ][ 1, 3 ] /= m_flWorldScale;
            EyeInTable[ ii ][ 2, 3 ] /= m_flWorldScale;

            EyeInScene[ ii ] = SceneFromTable * EyeInTable[ ii ] * TableFromScene * Scene.inverse * Origin.inverse;

            // The eye's scene matrix is turned into a Unity view matrix by the z flip built in
            // OnEnable.
            m_ViewMatrix[ ii ] = ViewFromScene * EyeInScene[ ii ];
            m_ProjectionMatrix[ ii ] = m_CachedProjectionFrustum[ ii ];

            EyeInSceneInv[ ii ] = EyeInScene[ ii ].inverse;

            m_EyePosition[ ii ] = EyeInSceneInv[ ii ].MultiplyPoint(Vector3.zero);
            m_EyeOrientation[ ii ] = Quaternion.LookRotation(EyeInSceneInv[ ii ].MultiplyVector(Vector3.forward), EyeInSceneInv[ ii ].MultiplyVector(Vector3.up));
        }

        SetCameraMatrices();
    }

    /// <summary>
    /// Pushes per-eye view and projection overrides to the camera and places the camera at the
    /// tracked head pose.
    /// </summary>
    private void SetCameraMatrices()
    {
        m_FinalCamera.SetStereoViewMatrix(Camera.StereoscopicEye.Left, m_ViewMatrix[0]);
        m_FinalCamera.SetStereoViewMatrix(Camera.StereoscopicEye.Right, m_ViewMatrix[1]);

        m_FinalCamera.SetStereoProjectionMatrix(Camera.StereoscopicEye.Left, m_ProjectionMatrix[0]);
        m_FinalCamera.SetStereoProjectionMatrix(Camera.StereoscopicEye.Right, m_ProjectionMatrix[1]);

        m_FinalCamera.transform.position = m_HeadPosition;
        m_FinalCamera.transform.rotation = m_HeadOrientation;

        m_FinalCamera.nearClipPlane = m_flNear;
        m_FinalCamera.farClipPlane = m_flFar;
        m_FinalCamera.fieldOfView = m_flFov;
    }
    /// <summary>
    /// Returns the cached head matrix as the core gave it, before the world-scale division.
    /// </summary>
    public Matrix4x4 GetHeadMatrix()
    {
        return m_CachedHeadMatrix;
    }

    /// <summary>
    /// Reflects only the most recent GetGlassesResults call.
    /// </summary>
    public bool IsTracked()
    {
		return m_bTrackingValid;
	}
}
}
