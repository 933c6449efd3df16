// Stand-in for the SuperScrollView plug-in (not its code): ClickEventListener, which passes pointer events on
// to the handlers set. The engine stand-in has no pointer input, so the handler is kept and never called.
using System;
using UnityEngine;

namespace SuperScrollView
{
    public class ClickEventListener : MonoBehaviour
    {
        Action<GameObject> _onPointerDown;

        public void SetPointerDownHandler(Action<GameObject> handler) { _onPointerDown = handler; }
    }
}
