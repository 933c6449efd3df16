/*
 * Pairs command codes with typed packet encoders and event names with typed decoders. Encoder<T>
 * casts outgoing data to T, logs it as JSON when debugging is on, encodes it and passes the packet
 * to SendPacket. SendPacket stamps the command and game app and publishes the packet as
 * SocketEvent.SendPacket. Decoder<T> builds a T from an incoming packet and publishes it under its
 * event name.
 */
using System;
using UnityEngine;
using Modules_Lobby;

namespace Modules_Dummy
{
    /// <summary>
    /// Binds one command code to an encoder such as DummySocket.Encoder&lt;T&gt;, so a sender needs
    /// only the data.
    /// </summary>
    public class SendCmdAndEncoder
    {
        ushort command;
        Action<ushort, object> encoder;

        public SendCmdAndEncoder(ushort _command, Action<ushort, object> _encoder)
        {
            command = _command;
            encoder = _encoder;
        }

        public void Invoke(object sendData)
        {
            // Command 0 or null data is dropped silently.
            if (command.Equals(0x0000) || sendData == null)
            {
                return;
            }
            encoder.Invoke(command, sendData);
        }
    }

    /// <summary>
    /// Binds an event name to a decoder, so an incoming packet is raised as that event with a typed
    /// payload.
    /// </summary>
    public class RecvEvtAndDecoder
    {
        string eventName;
        Action<string, Packet> decoder;

        public RecvEvtAndDecoder(string _eventName, Action<string, Packet> _decoder)
        {
            eventName = _eventName;
            decoder = _decoder;
        }

        public void Invoke(Packet packet)
        {
            // A null event name or packet is dropped silently.
            if (eventName == null || packet == null)
                return;
            decoder.Invoke(eventName, packet);
        }
    }

    public class DummySocket
    {
        /// <summary>
        /// A single shared writer is reused by every encode and decode call and is reset
        /// before each use.
        /// </summary>
        static LitJson.JsonWriter write = new LitJson.JsonWriter();

        /// <summary>
        /// data must be a T: otherwise TSend is null and TSend.Encode() throws.
        /// </summary>
        public static void Encoder<T>(ushort command, object data) where T : GameDataBase
        {
            T TSend = data as T;
            if (CDebug.enabled)
            {
                // Reset clears the shared writer's earlier text before each new dump.
                write.Reset();
                write.PrettyPrint = true;
                LitJson.JsonMapper.ToJson(TSend, write);
                CDebug.Log(DebugType.Log, "{0}", write.TextWriter.ToString());
            }
            SendPacket(command, TSend.Encode()); 
        }

        /// <summary>
        /// Needs a parameterless T so it can build an empty instance and fill it from the packet.
        /// </summary>
        public static void Decoder<T>(string eventName, Packet packet) where T : GameDataBase, new()
        {
            T TCurResult = new T();
            TCurResult.Decode(packet);
            if (CDebug.enabled)
            {
                write.Reset();
                write.PrettyPrint = true;
                LitJson.JsonMapper.ToJson(TCurResult, write);
                CDebug.Log(DebugType.Log, "{0} : {1}", eventName, write.TextWriter.ToString());
            }
            DummyWorld.EventCenter.Invoke(eventName, TCurResult);
        }

        /// <summary>
        /// Command 0 or a null packet is dropped before stamping.
        /// </summary>
        public static void SendPacket(ushort command, Packet packet)
        {
            if (command.Equals(0x0000) || packet == null)
                return;
            packet.SetCommand(command);
            // Every packet is stamped with the same game app value, 3.
            packet.SetGameApp(3);
            CDebug.Log(DebugType.Log, "Packet Sent, command = " + command.ToString("X"));
            DummyWorld.EventCenter.Invoke("SocketEvent.SendPacket", packet);
        }

        // 逻辑层不再会调用OnPacketsReceived处理消息，需要加协议监听事件时注册指令
        public void OnPacketsReceived(object data)
        {
        }
    }
}
