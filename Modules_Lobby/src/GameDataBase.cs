/*
 * Base for message types that build a Packet in Encode and fill themselves from one in Decode;
 * ToString dumps the object as indented JSON through LitJson only when CDebug.enabled, and
 * otherwise returns an empty string.
 */
using LitJson;

namespace Modules_Lobby
{
    public class GameDataBase
    {
        private JsonWriter write = new JsonWriter();
        public virtual Packet Encode()
        {
            return new Packet();
        }
        public virtual void Decode(Packet packet)
        {
        }
        public override string ToString()
        {
            if (CDebug.enabled)
            {
                write.Reset();
                write.PrettyPrint = true;
                JsonMapper.ToJson(this, write);
                return write.TextWriter.ToString();
            }
            return "";
        }


    }
}
