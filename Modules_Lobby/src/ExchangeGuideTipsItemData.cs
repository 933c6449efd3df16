/*
 * Holds the text, the optional next, execute and mask-click actions, and the display flags for one
 * exchange guide tip.
 */
using System;

namespace Modules_Lobby
{
    public class ExchangeGuideTipsItemData
    {
        public string contentText = "";
        public Action nextCallback;
        public Action executeCallback;
        public Action maskClickCallback;
        public bool showFinger = true;
        public bool showMask = false;
        public bool showNextTips = false;
        public bool showExecuteBtn = false;

        public ExchangeGuideTipsItemData() { }

        /// <summary>
        /// Sets only the text, the next-hint flag and the next callback; the other fields keep
        /// their defaults: finger shown, everything else off.
        /// </summary>
        public ExchangeGuideTipsItemData(string contentText, bool showNextTips, Action nextCallback = null)
        {
            this.contentText = contentText;
            this.showNextTips = showNextTips;
            this.nextCallback = nextCallback;
        }
    }
}
