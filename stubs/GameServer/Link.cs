// The stand-in game server's wire (the stand-ins' own, not SmartFox's protocol): one TCP connection on this machine,
// each message an SFSObject written as one line of the reply file's typed JSON (ReplyFile.Write), so every value keeps
// its type. A reader thread hands each message that arrives to its owner, and tells once when the connection ends.
// Call sends a message and waits until the other side has handled it: the server acknowledges each request ("ack")
// after the events it sent for it, so those are in hand when Call returns.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;

namespace SmartFoxStandIn
{
    internal sealed class Link
    {
        readonly TcpClient tcp;
        readonly StreamWriter writer;
        readonly object gate = new object();
        int sent, acked;
        bool closed;

        public Link(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        }

        /// <summary>A message of one key (the request kinds of the wire, "ack").</summary>
        public static SFSObject Message(string key, string value)
        {
            var m = new SFSObject();
            m.PutUtfString(key, value);
            return m;
        }

        public void Start(Action<ISFSObject> received, Action ended)
        {
            new Thread(() =>
            {
                try
                {
                    var reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        SFSObject m = ReplyFile.Read(line);
                        if (!m.ContainsKey("ack")) received(m);
                        else lock (gate)
                        {
                            acked++;
                            Monitor.PulseAll(gate);
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                lock (gate)
                {
                    closed = true;
                    Monitor.PulseAll(gate);
                }
                ended();
            }) { IsBackground = true, Name = "game server link" }.Start();
        }

        public void Send(ISFSObject message)
        {
            string line = ReplyFile.Write(message);
            lock (writer)
            {
                try { writer.WriteLine(line); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        /// <summary>Sends a request and waits for its "ack" (or the end of the connection).</summary>
        public void Call(ISFSObject request)
        {
            int n;
            lock (gate) n = ++sent;
            Send(request);
            lock (gate) while (acked < n && !closed) Monitor.Wait(gate);
        }

        public void Close()
        {
            tcp.Close();
        }
    }
}
