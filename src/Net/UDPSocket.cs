/*
 * Wraps one IPv4 UDP socket as a receiver or a sender: Server binds and starts a receive loop that
 * re-arms itself after each datagram, while Client fixes the peer that Send writes to. Text
 * travels as ASCII, and both directions report through SocketEvent, received text as is and sends
 * as a "SEND: bytes, text" line. Handlers run on the socket's callback threads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LorveRel.Net
{
    public class UDPSocket
    {
        private Socket _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private const int bufSize = 8*1024;
        private State state = new State();
        private EndPoint epFrom = new IPEndPoint(IPAddress.Any, 0);
        /// <summary>
        /// Holds the receive callback so that it can pass itself to the next receive.
        /// </summary>
        private AsyncCallback recv = null;

        public class State
        {
            public byte[] buffer = new byte[bufSize];
        }

        public event evSocket SocketEvent;
        public void Server(string address, int port)
        {
            // Set before Bind so other sockets may bind the same address and port.
            _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _socket.Bind(new IPEndPoint(IPAddress.Parse(address), port));
            Receive();
        }
        public void Client(string address, int port)
        {
            // For UDP, Connect only fixes the default peer; Send needs it because BeginSend names
            // no endpoint.
            _socket.Connect(IPAddress.Parse(address), port);
        }

        public void Send(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            _socket.BeginSend(data, 0, data.Length, SocketFlags.None, (ar) =>
            {
                int bytes = _socket.EndSend(ar);
                string rs = string.Format("SEND: {0}, {1}", bytes, text);
                if (SocketEvent != null&&ar.IsCompleted)
                    SocketEvent(rs);
            }, state);
        }

        private void Receive()
        {
            try
            {
                // The try covers only starting the first receive; if that fails the error is
                // logged and no loop runs.
                _socket.BeginReceiveFrom(state.buffer, 0, bufSize, SocketFlags.None, ref epFrom, recv = (ar) =>
                {
                    State so = (State)ar.AsyncState;
                    int bytes = _socket.EndReceiveFrom(ar, ref epFrom);
                    // Decoded before the buffer is handed to the next receive, which may fill it.
                    string lcText = Encoding.ASCII.GetString(so.buffer, 0, bytes);
                    // Re-armed before the event is raised, so the next datagram can arrive while
                    // handlers run.
                    _socket.BeginReceiveFrom(so.buffer, 0, bufSize, SocketFlags.None, ref epFrom, recv, so);
                    if (SocketEvent !=null)
                        SocketEvent(lcText);
                }, state);
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                SonicLog.LogInfo("UDP连接失败！");
            }
        }
    }
}
