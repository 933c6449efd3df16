// Stand-in for the GradientOne text effect of UnityEngine.UI.Extensions (not its code): only the switch;
// there is no rendering.
namespace UnityEngine.UI.Extensions
{
    public class GradientOne : Behaviour { }
}
