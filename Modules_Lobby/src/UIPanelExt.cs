/*
 * Panel base that adds two empty UpdateData overloads, with and without a data argument, for
 * subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIPanelExt : DummyWorld.UIPanel
    {
        public UIPanelExt(Transform parent) : base(parent)
        {
        }

        public UIPanelExt(GameObject go, Transform parent) : base(go, parent)
        {

        }

        public virtual void UpdateData(object data)
        {

        }

        public virtual void UpdateData()
        {

        }
    }
}
