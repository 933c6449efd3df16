/*
 * Shows a short top tip for a server return code, choosing the most specific localized text
 * available.
 */
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby {
	
	public class ErrorCodeUtils {
		
		/// <summary>
		/// Lookup order is the caller's key, then "Common.retCodeTpis_" plus the code, then the -1
		/// entry. For example, code 105 with no key tries "Common.retCodeTpis_105" first. The tip
		/// stays for 2 seconds.
		/// </summary>
		public static void ShowErrorCodeTips(int retCode, string defineKey = null) {
			string tipStr = Language.GetText(defineKey, true);
			if ( string.IsNullOrEmpty(tipStr) ) {
				tipStr = Language.GetText("Common.retCodeTpis_" + retCode, true);
			}
			if ( string.IsNullOrEmpty(tipStr) ) {
				tipStr = Language.GetText("Common.retCodeTpis_-1", true);
			}
			UITopTip.Show(tipStr, null, 2f, true);
		}
		
	}
	
}
