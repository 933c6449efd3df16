/*
 * Holds the resource path string for the hot-fix UI window.
 */
namespace Modules_HotFix
{
    internal class WinConfig
    {
        public const string UIHotFix = "Modules_hotfix/HotFixUI/UIHotFix";
        
        public WinConfig() { }
    }
}
