/*
 * Holds version-code constants and picks a target frame rate: 60 in the editor and on iPhone, 45
 * everywhere else.
 */
using DummyWorld;
namespace Modules_Lobby
{
	public static class HotFixConfig
	{
		/// <summary>
		/// 2022/4/20
		/// </summary>
		public const int VERSION_CODE_20220420 = 2;

		/// <summary>
		/// 2022/5/24
		/// </summary>
		public const int VERSION_CODE_20220524 = 2;

		/// <summary>
		/// 根据平台获取固定帧率（如果有需要可指定平台）
		/// </summary>
		/// <returns></returns>
		public static int GetTargetFrameRate()
		{
			if (Utils.IsEditor)
			{
				return 60;
			}
			else if (Utils.IsIPhone())
			{
				return 60;
			}
			else
			{
				return 45;//Android
			}
		}
	}

}
