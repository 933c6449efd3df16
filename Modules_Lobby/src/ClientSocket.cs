/*
 * Keeps one IPv4 TCP connection to a given address and port, using the socket's Begin/End
 * asynchronous calls, whose callbacks run on pool threads. Connect stores the target and callback,
 * drops any earlier socket and starts the connect. A completed connect starts a receive loop that
 * feeds raw bytes to one PacketReader and pushes finished packets onto packetQueue under a lock. A
 * caller polls CheckPacketQueue and CheckConnectSuccessCallback, so packets and the success
 * callback are handled on the polling thread rather than in socket callbacks. A failed connect to
 * an address listed as a user proxy raises CONNECT_PROXY_FAIL through the event center.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DG.Tweening;
using Modules_Common;
using BestHTTP;
using Modules_Lobby;

namespace Modules_Lobby
{
public class ClientSocket
{
	public static readonly int SOCKET_CONNECT_RETRY = 2;

    public string _ip = null;
    public int _port = 0;
    /// <summary>
    /// True only while a socket exists and reports Connected; Socket.Connected reflects the last
    /// I/O, so it can stay true after the peer has gone until a send or receive fails.
    /// </summary>
    public bool IsConnected
    {
        get
		{
			return _clientSocket != null && _clientSocket.Connected;
		}
    }

    private Socket _clientSocket = null;
	
	private int _retry = 0;

    /// <summary>
    /// Set by either Connect overload and invoked, then cleared, by CheckConnectSuccessCallback;
    /// the socket callbacks never call it.
    /// </summary>
    public Action<NetWorkEndPoint> connectSuccessCallback = null;

    private PacketReader _reader = null;
    /// <summary>
    /// Filled by ReceiveCallback on socket threads and emptied by CheckPacketQueue; both lock on
    /// the queue itself, and any other access must do the same.
    /// </summary>
    public Queue<Packet> packetQueue = new Queue<Packet>();

	public ClientSocket ()
	{

	}

    /// <summary>
    /// IPAddress.Parse throws on a malformed or host-name string; the catch logs it, but _ip, _port
    /// and the callback have already been replaced. Asynchronous connect failures arrive later in
    /// OnConnectSuccess, not here.
    /// </summary>
    public void Connect(string ip, int port, Action<NetWorkEndPoint> _successCallback)
    {
        CDebug.Log(DebugType.APP, "Socket begin connect to {0}:{1}", ip, port);
        try
        {
            _ip = ip;
            _port = port;
            connectSuccessCallback = _successCallback;
            Connect();
        }
        catch (Exception e)
        {
            CDebug.Log(DebugType.APP, "[ClientSocket] Connect exception " + e.ToString());
        }
    }

    /// <summary>
    /// Reconnects to the _ip and _port stored by the other overload; there is no try here, so a
    /// null or unparsable stored address throws to the caller.
    /// </summary>
    public void Connect(Action<NetWorkEndPoint> _successCallback)
    {
        connectSuccessCallback = _successCallback;
        Connect();
    }

	 /// <summary>
	 /// Releases the current socket first, so this object owns at most one socket and one pending
	 /// connect; the true it returns means only that the connect was started.
	 /// </summary>
	 private bool Connect()
	 {
		ReleaseSocket();
		
		IPAddress address = IPAddress.Parse(_ip);
		this._clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		// The new socket is passed as the state, so the callback ends the connect on that exact
		// socket even if _clientSocket is replaced meanwhile.
		_clientSocket.BeginConnect(address, _port, new AsyncCallback(OnConnectSuccess), _clientSocket);
		
		return true;
	 }

    /*
    *	Release socket
    */
    public void ReleaseSocket()
    {
        try
        {
            if (_clientSocket != null)
            {
                _clientSocket.Close();
                _clientSocket = null;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Close Socket Exception on ReleaseSocket:" + e.ToString());
        }
    }

	public bool ReConnect()
	{
		// Counts attempts for this object's lifetime; nothing here resets it.
		_retry++;
		return Connect();
	}

	/// <summary>
	/// Runs on a pool thread whether the connect succeeded or not, because EndConnect is what
	/// throws SocketException on failure. Success only starts receiving; the success callback waits
	/// for CheckConnectSuccessCallback.
	/// </summary>
	public void OnConnectSuccess(IAsyncResult ar)
	{
	    try
        {
			Socket s = (Socket)ar.AsyncState; 
            s.EndConnect(ar);
		    CDebug.Log("Socket connected to " + s.RemoteEndPoint.ToString());
			
			ReceiveData();
			
        }
        catch (SocketException e)
        {
        
            Debug.Log("[ClientSocket OnConnectFail] " + e);

			// The event is raised only when the failed address and port equal a proxy entry, once
			// for each matching entry.
			if (Global.user != null && Global.user.proxy != null)
			{
				foreach (ProxyData proxyData in Global.user.proxy)
				{
					CDebug.Log(DebugType.APP, "[ClientSocket OnConnectSuccess] proxy ip  =  ", proxyData.ip + "proxy = " + proxyData.port);
					if (_ip == proxyData.ip && _port == proxyData.port)
					{
						DummyWorld.EventCenter.Invoke(SocketEvent.CONNECT_PROXY_FAIL, null);
					}
				}
			}
            Debug.Log("ip = " + _ip + "port =" + _port);
        }
	}

	/// <summary>
	/// Sends the whole array with one BeginSend, finished in SendCallback. Only synchronous socket
	/// errors are caught; they shut down and close the socket without clearing _clientSocket, which
	/// leaves IsConnected false.
	/// </summary>
	public void Send(byte[] data)
	{
		try
		{
			_clientSocket.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(SendCallback), _clientSocket);
		}
		catch(SocketException e)
		{
            Debug.Log("[ClientSocket] Send exception " + e.ToString());

            try
            {
                _clientSocket.Shutdown(SocketShutdown.Both);
                _clientSocket.Close();
            }
            catch (SocketException ee)
            {
                Debug.Log("[ClientSocket Send Shutdown] exception " + ee.ToString());

                Debug.Log("[ClientSocket Send Shutdown] e " + ee);
            }
		}
	}

	private void SendCallback(IAsyncResult ar)
	{
        // A send that completes after the connection dropped starts a fresh connect to the stored
        // target instead of ending the send.
        if (!IsConnected)
	    {
            Connect();
            return;
	    }

		try
		{
			Socket s = (Socket)ar.AsyncState;
			int sendLen = s.EndSend(ar);
		}
		catch(SocketException e)
		{
            Debug.Log("[ClientSocket] SendCallback exception " + e.ToString());

            Debug.Log("[ClientSocket] SendCallback ex " + e);
		}
	}

	public void ReceiveData()
	{
		try
		{
			SocketRecvData recvData = new SocketRecvData();
			recvData.workSocket = _clientSocket;
			// Reads at most 8192 bytes into the state's buffer; the state carries the socket, so
			// each completion keeps reading from the socket it started on.
			_clientSocket.BeginReceive(recvData.buffer, 0, 8192, SocketFlags.None, new AsyncCallback(ReceiveCallback), recvData);
		}
		// Also a socket released while its connect was finishing (null here): on the connect's pool thread an uncaught
		// exception would end the whole process.
		catch(Exception e)
		{
            Debug.Log("[ClientSocket ReceiveData] exception " + e.ToString());

            Debug.Log("[ClientSocket ReceiveData] ex " + e);
		}
	}

    /// <summary>
    /// Only one receive is pending at a time: each completion parses its bytes and then posts the
    /// next receive, so the loop stops at the first zero-length read or caught exception.
    /// </summary>
    private void ReceiveCallback(IAsyncResult ar)
    {
        try
        {
            SocketRecvData recvData = (SocketRecvData)ar.AsyncState;
            Socket s = recvData.workSocket;
            int readCnt = s.EndReceive(ar);
            if (readCnt > 0)
            {
                // Created on first data and kept across reconnects, so cached bytes of a partial
                // packet carry over into the next reads.
                if (_reader == null)
                {
                    _reader = new PacketReader();
                }

                List<Packet> listPackets = _reader.Read(recvData.buffer, readCnt);

                if (listPackets.Count > 0)
                {
                    lock (packetQueue)
                    {
                        foreach (Packet p in listPackets)
                        {
                            packetQueue.Enqueue(p);
                        }
                    }
                }

                // Only the bytes just read are cleared; PacketReader has already copied them into
                // its own cache.
                Array.Clear(recvData.buffer, 0, readCnt);
                s.BeginReceive(recvData.buffer, 0, 8192, SocketFlags.None, new AsyncCallback(ReceiveCallback), recvData);
            }
            else
            {
                CDebug.Log(DebugType.ERROR, "[ClientSocket] ReceiveCallback remote closed connection");
                // A zero-byte read means the peer closed; the socket is closed but stays in
                // _clientSocket, and no event is raised here.
                s.Close();
            }
        }
        catch (SocketException e)
        {
            CDebug.Log(DebugType.ERROR, "[ClientSocket] ReceiveCallback ErrorCode " + e.ErrorCode);
            CDebug.Log(DebugType.ERROR, "[ClientSocket] ReceiveCallback exception " + e.ToString());
        }
        catch (ObjectDisposedException e)
        {
            CDebug.Log(DebugType.APP, "[ClientSocket] ReceiveCallback socket closed " + e.ToString());
        }
    } 

	/// <summary>
	/// Invokes the pending callback once with the stored address and clears it; the decision rests
	/// only on whether a callback is pending.
	/// </summary>
	public void CheckConnectSuccessCallback()
	{
		if (null != connectSuccessCallback)
		{
            CDebug.Log(DebugType.APP, "connectSuccessCallback not null");
			NetWorkEndPoint ep = new NetWorkEndPoint(_ip, (ushort)_port);
			connectSuccessCallback(ep);
			connectSuccessCallback = null;
		}
	}

	/// <summary>
	/// Returns one packet per call in arrival order, or null when empty; callers loop until null to
	/// drain it.
	/// </summary>
	public Packet CheckPacketQueue()
	{
		lock (packetQueue)
		{
			if (packetQueue.Count > 0)
			{
				return packetQueue.Dequeue();
			}
		}

        return null;
	}

    public void Dispose()
    {
        // Only a connected socket is shut down and closed; otherwise the reference is simply
        // dropped.
        if (_clientSocket == null || !_clientSocket.Connected)
        {
            _clientSocket = null;
            return;
        }
        
        try
        {
            _clientSocket.Shutdown(SocketShutdown.Both);
            _clientSocket.Close();
        }
        catch (Exception e)
        {
            CDebug.Log(DebugType.APP, "[ClientSocket] Dispose exception " + e.ToString());
        }
    }
}
}
