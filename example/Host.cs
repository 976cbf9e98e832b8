/*
 * Turns text commands into frames of the scene, one command per call to Run. Blank lines and lines
 * starting with # are skipped; "frames N" runs N frames paced by frameMilliseconds, stopping early
 * once the app asks to quit, and "show" prints the state without running a frame. Every other
 * known command sets input on UnityEngine.Input, TiltFive.Input or the core's wand state, then
 * runs exactly one frame, after which the first two are cleared while the wand state is left as
 * set. Show reads the map, its 3D markers, every Text and the two menus.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using ZaldeVik;

/// <summary>
/// Runs the scene's frames from commands, one a line. Each input command holds its input for
/// the next frame and runs that frame; the wand's commands hold until changed.
/// </summary>
public static class Host
{
    /// <summary>Real time a frame takes; the program runs frames at Time.deltaTime, tests at once.</summary>
    public static int frameMilliseconds;

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any machine locale; a malformed number
    /// throws FormatException.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static void Run(string line, TextWriter output)
    {
        // Repeated spaces give no empty words, so "key  H" works like "key H".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // The arguments rejoined with single spaces, e.g. "button Fire 1" gives "Fire 1"; only the
        // "button" command uses it.
        string rest = string.Join(" ", words.Skip(1));
        // Fetched before the switch so the "wand" command can write into it; if no ZaldeVikCore
        // exists yet, GuaranteedSingletonComponent creates an object holding one.
        ZaldeVikControllerState wand = GuaranteedSingletonComponent<ZaldeVikCore>.Instance.m_WandState;
        switch (words[0])
        {
            case "frames":
                // Counts down from N, so "frames 3" runs three frames and 0 or less runs none; a
                // frameMilliseconds of 0 gives no pause between frames.
                for (int i = int.Parse(words[1]); i > 0 && !Application.quitRequested; i--)
                {
                    EngineLoop.RunFrame();
                    System.Threading.Thread.Sleep(frameMilliseconds);
                }
                return;
            case "show":
                Show(output);
                return;
            case "key":
                // The name must match a KeyCode member exactly, e.g. "key H"; an unknown name
                // throws.
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
                break;
            case "button":
                Input.buttonsDown.Add(rest);
                break;
            case "axis":
                // The axis name is every word between the command and the last, so it may hold
                // spaces: "axis Mouse ScrollWheel 0.1" sets "Mouse ScrollWheel" to 0.1.
                Input.axes[string.Join(" ", words.Skip(1).SkipLast(1))] = F(words[words.Length - 1]);
                break;
            case "click":
                // Only mouse button 0 can be pressed this way, and only for the one frame run
                // below.
                Input.mouseButton0Down = true;
                break;
            case "t5":
                // The wand counts as present only for this frame; the name must be a WandButton
                // member, e.g. "t5 One".
                TiltFive.Input.wandAvailable = true;
                TiltFive.Input.buttonsDown.Add(Enum.Parse<TiltFive.Input.WandButton>(words[1]));
                break;
            case "t5stick":
                TiltFive.Input.wandAvailable = true;
                TiltFive.Input.stickTilt = new Vector2(F(words[1]), F(words[2]));
                break;
            case "wand":
                Wand(words, wand);
                break;
            case "slider":
                // Looked up by object name, so a name ExampleScene did not build makes Find return
                // null and this line throw.
                GameObject.Find(words[1]).GetComponent<Slider>().value = F(words[2]);
                break;
            case "dropdown":
                GameObject.Find(words[1]).GetComponent<Dropdown>().value = int.Parse(words[2]);
                break;
            case "send":
                // Every MonoBehaviour on the object is tried; GetMethod with Type.EmptyTypes
                // matches only a public method taking no arguments, so scripts without one are
                // skipped and several scripts with that name all get the call.
                foreach (MonoBehaviour script in GameObject.Find(words[1]).GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = script.GetType().GetMethod(words[2], Type.EmptyTypes);
                    if (method != null)
                    {
                        method.Invoke(script, null);
                    }
                }
                break;
            default:
                // Returns before the frame, so an unknown command runs nothing and clears nothing.
                output.WriteLine("unknown command: " + line);
                return;
        }
        // One frame sees the input set above, then it is cleared so keys, buttons, axes, the click
        // and the wand buttons act as pressed for that frame only; the core's wand state is not
        // reset here, so "wand" settings stay in place.
        EngineLoop.RunFrame();
        Input.Clear();
        TiltFive.Input.wandAvailable = false;
        TiltFive.Input.stickTilt = Vector2.zero;
        TiltFive.Input.buttonsDown.Clear();
    }

    /// <summary>
    /// A subcommand not listed here changes nothing, but Run still runs a frame after it.
    /// </summary>
    static void Wand(string[] words, ZaldeVikControllerState state)
    {
        Transform wand = GameObject.Find("Wand").transform;
        switch (words[1])
        {
            case "point":
                GameObject target = words[2] == "none" ? null : GameObject.Find(words[2]);
                // LookRotation aims forward from the wand to the target's position, so
                // PointerWand's ray passes through the target's centre; "none", or a name Find
                // does not match, restores the upward aim ExampleScene gives the wand.
                wand.rotation = target == null ? Quaternion.Euler(-90, 0, 0) : Quaternion.LookRotation(target.transform.position - wand.position);
                break;
            case "trigger":
                state.m_rightTrigger = F(words[2]);
                break;
            case "button":
                int button = int.Parse(words[2]);
                // Only one button bit is set at a time: "wand button 1" gives m_buttons 2, which
                // ZaldeVikWand.GetButtonDown(1) reports on a frame whose previous buttons lacked
                // that bit; 0 or a negative number clears all buttons.
                state.m_buttons = button > 0 ? 1u << button : 0;
                break;
            case "stick":
                state.m_rightThumbX = F(words[2]);
                state.m_rightThumbY = F(words[3]);
                break;
        }
    }

    /// <summary>
    /// Prints what the screen would show.
    /// </summary>
    static void Show(TextWriter output)
    {
        OnlineMaps map = OnlineMaps.instance;
        map.GetPosition(out double lng, out double lat);
        output.WriteLine(string.Format(CultureInfo.InvariantCulture, "frame {0}: map centre {1:0.0000}, {2:0.0000}, zoom {3}, type {4}, elevation scale {5}",
            Time.frameCount, lng, lat, map.zoom, map.mapType, OnlineMapsTileSetControl.instance.elevationScale));
        OnlineMapsMarker3D[] markers = OnlineMapsTileSetControl.instance.markers3D;
        // One line per marker, except those whose names start with "flightpathmarker", which are
        // only counted below.
        foreach (OnlineMapsMarker3D marker in markers.Where(m => !m.transform.name.StartsWith("flightpathmarker")))
        {
            // Local x is pixels from the tileset's left edge and local z is minus the pixels from
            // its top, so -p.z is the pixel row; a marker at the centre of a 1024-pixel tileset
            // prints (512.0, 512.0).
            Vector3 p = marker.transform.localPosition;
            string text = string.Format(CultureInfo.InvariantCulture, "  marker {0} at pixel ({1:0.0}, {2:0.0}) {3}",
                marker.transform.name, p.x, -p.z, marker.inMapView ? "in view" : "out of view");
            InteractiveAircraft aircraft = marker.transform.GetComponent<InteractiveAircraft>();
            // Model and call sign are added only once the aircraft's Model holder has a child.
            if (aircraft != null && aircraft.aircraftModel.transform.childCount > 0)
            {
                text += ", model " + aircraft.aircraftModel.transform.GetChild(0).name.Replace("(Clone)", "")
                    + ", call sign " + aircraft.callSignPanel.callSignText.text + (aircraft.focus ? ", selected" : "");
            }
            output.WriteLine(text);
        }
        output.WriteLine("  flight path: " + markers.Count(m => m.transform.name.StartsWith("flightpathmarker")) + " markers, "
            + GameObject.FindGameObjectsWithTag("FlightPathLine").Length + " lines");
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            output.WriteLine("  " + text.name + ": " + text.text);
        }
        // Find returns null if HelpMenu or SettingsMenu was never built, and these lines then
        // throw.
        HelpMenu help = GameObject.Find("HelpMenu").GetComponent<HelpMenu>();
        output.WriteLine("  help menu at " + help.transform.position + (help.isVisible ? ", shown" : ", hidden"));
        output.WriteLine("  settings menu turned to " + GameObject.Find("SettingsMenu").transform.eulerAngles);
    }
}
