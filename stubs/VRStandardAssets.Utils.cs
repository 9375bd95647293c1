// Stand-in for the VR sample utilities (VRStandardAssets.Utils), which no registry here serves.
// What Unity's eye raycaster and VR input do, calling Over, Out, Click and GazeInput, is the host's
// gaze.
using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
    public class VRInteractiveItem : MonoBehaviour
    {
        public event Action OnOver, OnOut, OnClick, OnGazeInput;

        public void Over() { OnOver?.Invoke(); }
        public void Out() { OnOut?.Invoke(); }
        public void Click() { OnClick?.Invoke(); }
        public void GazeInput() { OnGazeInput?.Invoke(); }
    }

    public class SelectionRadial : MonoBehaviour
    {
        // Whether the radial is shown; drawing it is the renderer's.
        public bool IsShown { get; private set; }

        public void HandleDown1() { IsShown = true; }
        public void HandleUp1() { IsShown = false; }
    }
}
