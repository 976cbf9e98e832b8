// Stand-in for the Tilt Five wand's input: it answers from state that the host or a test sets
// for a frame. By default no wand is there.
using System.Collections.Generic;
using UnityEngine;

namespace TiltFive
{
    public enum ControllerIndex
    {
        One,
        Two
    }

    public static class Input
    {
        public enum WandButton
        {
            Logo,
            A,
            B,
            X,
            Y,
            One,
            Two
        }

        public static bool wandAvailable;
        public static Vector2 stickTilt;
        public static readonly HashSet<WandButton> buttonsDown = new HashSet<WandButton>();

        public static bool TryGetStickTilt(out Vector2 stickTilt, ControllerIndex controllerIndex)
        {
            stickTilt = Input.stickTilt;
            return wandAvailable;
        }

        public static bool GetWandAvailability(ControllerIndex controllerIndex)
        {
            return wandAvailable;
        }

        public static bool GetButtonDown(WandButton button, ControllerIndex controllerIndex)
        {
            return wandAvailable && buttonsDown.Contains(button);
        }
    }
}
