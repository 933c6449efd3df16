/*
 * Base for network payloads. Subclasses override Encode to build a Packet and Decode to fill
 * themselves from one. ToString emits pretty-printed JSON only while CDebug is enabled, and an
 * empty string otherwise.
 */
using LitJson;
using Modules_Lobby;

namespace Modules_Pokdeng
{
	public class GameDataBase
	{
		public GameDataBase()
		{
		}

		public virtual Packet Encode()
		{
			return new Packet();
		}

		public virtual void Decode(Packet packet)
		{
		}

		public override string ToString()
		{
			if (!CDebug.enabled)
			{
				return "";
			}
			JsonWriter _strWriter = new JsonWriter();
			_strWriter.PrettyPrint = true;
			JsonMapper.ToJson(this, _strWriter);
			return _strWriter.TextWriter.ToString();
		}
	}
}
