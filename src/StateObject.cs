using System.Net.Sockets;
using System.Text;

namespace PrideNex
{
    /// <summary>
    /// The state of one asynchronous receive: the socket, the buffer that each read fills and the
    /// text received so far.
    /// </summary>
    public class StateObject
    {
        public const int BufferSize = 256;
        public Socket workSocket = null;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
    }
}
