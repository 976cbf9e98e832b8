using System.Linq;
using System.Xml;
using SylaRa.OnlineMapsExamples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZaldeVik;

// The scripts use static events and there is one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests
{
    public ScriptTests()
    {
        EngineLoop.Clear();
    }

    /// <summary>
    /// Counts hover and exit calls so a test can check each is sent exactly once.
    /// </summary>
    class RecordingSelectable : ATCSelectable
    {
        public int hovers;
        public int exits;
        public override void OnHover() { hovers++; }
        public override void OnExit() { exits++; }
        public override void OnButtonRelease() { }
    }

    class Lone : MonoBehaviour
    {
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + " but was " + actual);
    }

    static OnlineMaps Map(params System.Type[] scripts)
    {
        // Map and tile set control share one object, centred at 0, 0 before any script under test
        // is added.
        GameObject go = new GameObject("Map", typeof(OnlineMaps), typeof(OnlineMapsTileSetControl));
        OnlineMaps map = go.GetComponent<OnlineMaps>();
        map.SetPosition(0, 0);
        foreach (System.Type script in scripts)
        {
            go.AddComponent(script);
        }
        return map;
    }

    [Fact]
    public void XmlListIndexesInAndOutOfRangeAndEnumerates()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<r><a/><b/><!--c--></r>");
        OnlineMapsXMLList list = new OnlineMapsXMLList(doc.DocumentElement.ChildNodes);

        Assert.Equal("b", list[1].element.Name);
        // Index 2 is the comment node: it yields a wrapper whose element is null, as do indexes 3
        // and -1, which are out of range, and any index of an empty list.
        Assert.Null(list[2].element);
        Assert.Null(list[3].element);
        Assert.Null(list[-1].element);
        Assert.Null(new OnlineMapsXMLList()[0].element);
        Assert.Equal(new[] { "a", "b", null }, list.Cast<OnlineMapsXML>().Select(x => x.element?.Name));
    }

    [Fact]
    public void CameraFollowsTrackedHeadAndSubmitsLastRenderKey()
    {
        ZaldeVikCore core = new GameObject("Core").AddComponent<ZaldeVikCore>();
        core.m_HeadMatrixInv = Matrix4x4.TRS(new Vector3(-0.1f, -0.2f, -0.3f), Quaternion.identity, Vector3.one);
        core.m_bPoseTracked = true;
        ZaldeVikCamera camera = new GameObject("Camera", typeof(Camera), typeof(ZaldeVikCamera)).GetComponent<ZaldeVikCamera>();

        EngineLoop.RunFrame();
        EngineLoop.RunFrame();

        AssertNear(new Vector3(1, 3, 2), camera.transform.position);
        Assert.Equal(3, camera.m_RenderKey);
        Assert.Equal(camera.m_RenderKey, core.m_SubmittedRenderKey);

        camera.gameObject.SetActive(false);
        EngineLoop.RunFrame();
        camera.gameObject.SetActive(true);
        EngineLoop.RunFrame();
        // After one frame inactive and one active the key is that of the sixth call, and again the
        // one submitted.
        Assert.Equal(5, camera.m_RenderKey);
        Assert.Equal(camera.m_RenderKey, core.m_SubmittedRenderKey);
    }

    [Fact]
    public void BoardGizmoDrawsBothMeshesWithTheBoardMatrix()
    {
        ZaldeVikCamera camera = new GameObject("Camera", typeof(Camera), typeof(ZaldeVikCamera)).GetComponent<ZaldeVikCamera>();
        camera.m_bDrawBoardGizmo = true;
        ZaldeVikBoardGizmo gizmo = new GameObject("Board").AddComponent<ZaldeVikBoardGizmo>();
        gizmo.m_ARCamera = camera;
        gizmo.meshBorder = new Mesh();
        gizmo.meshSurface = new Mesh();

        EngineLoop.RunFrame();

        Assert.Equal(new[] { gizmo.meshBorder, gizmo.meshSurface }, Graphics.s_Drawn.Select(d => d.mesh));
        Matrix4x4 expected = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(-90, 0, 0), Vector3.one * 10);
        Matrix4x4 drawn = Graphics.s_Drawn[0].matrix;
        // Matrices are compared through one point: scaled by 10 and turned -90 degrees about x,
        // (1, 2, 3) becomes (10, 30, -20).
        AssertNear(expected.MultiplyPoint(new Vector3(1, 2, 3)), drawn.MultiplyPoint(new Vector3(1, 2, 3)));
    }

    [Fact]
    public void SelectorHoversExitsAndDropsFocusOnTriggerOverNothing()
    {
        ZaldeVikCore core = GuaranteedSingletonComponent<ZaldeVikCore>.Instance;
        GameObject wand = new GameObject("Wand", typeof(PointerWand), typeof(Selector));
        GameObject target = new GameObject("Target", typeof(Collider), typeof(RecordingSelectable));
        target.tag = "Selectable";
        // The target sits 5 units along +z, where the unrotated wand points, and carries a
        // Collider and the Selectable tag.
        target.transform.position = new Vector3(0, 0, 5);
        RecordingSelectable selectable = target.GetComponent<RecordingSelectable>();
        int exitFocus = 0;
        Selector.ExitFocus onExitFocus = () => exitFocus++;
        // The event is static, so the handler is removed in finally; otherwise it would keep
        // counting in later tests.
        Selector.OnExitFocus += onExitFocus;
        try
        {
            EngineLoop.RunFrame();
            Assert.Equal(1, selectable.hovers);

            // Turned 180 degrees about y the wand points along -z, away from the target, which
            // should give one exit but no loss of focus.
            wand.transform.rotation = Quaternion.Euler(0, 180, 0);
            EngineLoop.RunFrame();
            Assert.Equal(1, selectable.exits);
            Assert.Equal(0, exitFocus);

            core.m_WandState.m_rightTrigger = 1;
            EngineLoop.RunFrame();
            Assert.Equal(1, exitFocus);
        }
        finally
        {
            Selector.OnExitFocus -= onExitFocus;
        }
    }

    [Fact]
    public void WandButtonZoomsAndStickMovesTheMap()
    {
        OnlineMaps map = Map(typeof(InterceptMapInput));
        map.zoom = 11;
        new GameObject("Wand", typeof(PointerWand), typeof(WandInputBroadcaster));
        ZaldeVikControllerState state = GuaranteedSingletonComponent<ZaldeVikCore>.Instance.m_WandState;

        state.m_buttons = 1u << 1;
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
        Assert.Equal(12, map.zoom);

        state.m_rightThumbX = 0.5f;
        EngineLoop.RunFrame();
        map.GetPosition(out double lng, out double lat);
        Assert.True(lng > 0);
        // A sideways stick should push the map east only: latitude must stay 0 to six decimal
        // places.
        Assert.Equal(0, lat, 6);
    }

    [Fact]
    public void PinchToTwoAndAHalfZoomsInByOneAndBelowAHalfZoomsOutByOne()
    {
        OnlineMaps map = Map(typeof(UpdateZoomOnSmoothZoomProcessExample));
        map.zoom = 10;
        Input.touches.Add(new Touch { position = new Vector2(400, 500) });
        Input.touches.Add(new Touch { position = new Vector2(600, 500) });
        EngineLoop.RunFrame();

        Input.touches[0] = new Touch { position = new Vector2(250, 500) };
        Input.touches[1] = new Touch { position = new Vector2(750, 500) };
        // The touches spread from 200 px apart to 500 px, 2.5 times as far, which should add one
        // zoom level and leave a scale of 1.25.
        EngineLoop.RunFrame();

        Assert.Equal(11, map.zoom);
        AssertNear(Vector3.one * 1.25f, map.transform.localScale);

        map.transform.position = new Vector3(1, 0, 0);
        Input.touches[0] = new Touch { position = new Vector2(425, 500) };
        Input.touches[1] = new Touch { position = new Vector2(575, 500) };
        // Now 150 px apart, 0.3 of the previous 500 px, which should take one zoom level off,
        // leave a scale of 0.75 and move the map from x 1 to x 2.
        EngineLoop.RunFrame();

        Assert.Equal(10, map.zoom);
        AssertNear(Vector3.one * 0.75f, map.transform.localScale);
        AssertNear(new Vector3(2, 0, 0), map.transform.position);
    }

    [Fact]
    public void TooltipFollowsTheMouseOverTheMarker()
    {
        // The prefab and the label parented under it stay out of the scene and are not found by
        // name, so only the clone can match "Tooltip(Clone)" below.
        GameObject prefab = GameObject.CreatePrefab("Tooltip", typeof(RectTransform));
        GameObject label = new GameObject("Label");
        label.transform.SetParent(prefab.transform);
        label.AddComponent<Text>();
        Canvas canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        OnlineMaps map = Map();
        uGUICustomTooltipExample example = map.gameObject.AddComponent<uGUICustomTooltipExample>();
        example.tooltipPrefab = prefab;
        example.container = canvas;

        // With the mouse at (512, 520) a tooltip clone is expected under the canvas; at 0, 0 no
        // clone should be found.
        Input.mousePosition = new Vector3(512, 520, 0);
        EngineLoop.RunFrame();
        GameObject tooltip = GameObject.Find("Tooltip(Clone)");
        Assert.Equal("Hello World", tooltip.GetComponentInChildren<Text>().text);
        Assert.Same(canvas.transform, tooltip.transform.parent);

        Input.mousePosition = Vector3.zero;
        EngineLoop.RunFrame();
        Assert.Null(GameObject.Find("Tooltip(Clone)"));
    }

    [Fact]
    public void SingletonSkipsHiddenObjectsAndFrustumIsSymmetric()
    {
        Lone hidden = new GameObject("Hidden").AddComponent<Lone>();
        // HideAndDontSave marks this object hidden, and the singleton must skip it and return the
        // visible one.
        hidden.hideFlags = HideFlags.HideAndDontSave;
        Lone shown = new GameObject("Shown").AddComponent<Lone>();
        Assert.Same(shown, SingletonComponent<Lone>.Instance);

        Matrix4x4 proj = Utils.Frustum(-0.1f, 0.1f, -0.1f, 0.1f, 0.1f, 10.0f);
        // For this frustum 2n/(r-l) = 0.2/0.2 = 1 and (r+l)/(r-l) = 0; the depth terms are
        // -(f+n)/(f-n) = -10.1/9.9 and -2fn/(f-n) = -2/9.9, and the -1 in row 3 copies -z into w.
        Assert.Equal(1, proj[0, 0], 5);
        Assert.Equal(1, proj[1, 1], 5);
        Assert.Equal(0, proj[0, 2], 5);
        Assert.Equal(-10.1f / 9.9f, proj[2, 2], 5);
        Assert.Equal(-2f / 9.9f, proj[2, 3], 5);
        Assert.Equal(-1, proj[3, 2]);
    }
}
