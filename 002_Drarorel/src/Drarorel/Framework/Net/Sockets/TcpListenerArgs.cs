/*
 * Carries the state of one asynchronous socket operation: the owning client in UserToken, the
 * current step, and a buffer that is either a raw byte array or a window into a BinaryStream.
 * SetSettings arms the buffer, Evaluate counts the bytes moved after each completion, and
 * SetSettings(action) re-arms the buffer for the rest. Instances are pooled: Dispose hands them to
 * InstanceProvider, Reset clears them for reuse, and Free does the real disposal. Two reset events
 * let one thread signal another and, if it chooses, wait for an acknowledgement.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Framework.Net.Sockets
{
    public sealed class TcpListenerArgs : SocketAsyncEventArgs, IPoolable, IDisposable
    {
        PoolableMode mode;
        int threadID;
        DateTime createTime;
        TcpListenerAction action;
        BinaryStream stream;
        int send;
        int length;
        ManualResetEvent mre;
        ManualResetEvent mreConfirm;

        public TcpListenerArgs()
		{
            // Every completed operation goes to this static handler, which finds the client
            // through the UserToken that SetSettings fills in.
            Completed += AsyncTcpClientWrap.OnCompleted;
            mre = new ManualResetEvent(false);
            mreConfirm = new ManualResetEvent(false);
        }

        public PoolableMode Mode { get { return mode; } set { mode = value; } }
        public int ThreadID { get { return threadID; } set { threadID = value; } }
        public int Capacity { get { return 0; } set { throw ExceptionUtil.CreateNotImplemented(this); } }
        public TcpListenerAction Action { get { return action; } }
        public DateTime CreateTime { get { return createTime; } }
        public int Send { get { return send; } }
        public int Length { get { return length; } }

        /// <summary>
        /// Hides the base Dispose so that callers return the instance through
        /// InstanceProvider.Release; Free is what calls the base disposal.
        /// </summary>
        public new void Dispose()
        {
            InstanceProvider.Release(this);
        }

        public void Free()
        {
            base.Dispose();
            UserToken = null;
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            mre.Close();
            mreConfirm.Close();
        }

        public void Reset()
        {
            send = 0;
            UserToken = null;
            mre.Reset();
            mreConfirm.Reset();
            if (stream != null)
            {
                stream.Reset();
            }
        }

        /// <summary>
        /// Returns how many bytes are still to move after a completion. In array mode send is a
        /// running total: with length 100, send 40 and 30 bytes transferred, send becomes 70 and
        /// the method returns 30. In stream mode the stream position moves instead, and the result
        /// is Length32 minus Position32.
        /// </summary>
        public int Evaluate()
        {
            if (stream == null)
            {
                send += BytesTransferred;
                return length - send;
            }
            else
            {
                stream.Position32 += BytesTransferred;
                return stream.Length32 - stream.Position32;
            }
        }

        /// <summary>
        /// Rewinds the stream before returning it. With clear the field is dropped, so a later
        /// Reset or Free no longer touches that stream.
        /// </summary>
        public BinaryStream GetStream(bool clear)
        {
			var s = stream;
			if (clear)
			{
				stream = null;
			}
			if (s != null)
			{
				s.SeekToBegin();
			}
			return s;
        }

        public void SetSettings(AsyncTcpClientWrap c, TcpListenerAction a, byte[] bytes, bool resetFirst = false)
        {
			if (resetFirst)
			{
				Reset();
			}
			createTime = DateTime.UtcNow;
            UserToken = c;
            action = a;
            stream = null;
            send = 0;
            length = bytes.Length;
            SetBuffer(bytes, 0, bytes.Length);
        }

        public void SetSettings(AsyncTcpClientWrap c, TcpListenerAction a, BinaryStream s, int length)
        {
            createTime = DateTime.UtcNow;
            UserToken = c;
            action = a;
            stream = s;
            this.length = length;
			// In stream mode send holds the count still to transfer from the current position, not
			// a running total as in array mode.
			send = s.Length32 - s.Position32;
			if (send < 4 && Logger.IsDebugEnabled)
			{
				Logger.WriteDebug("TcpListenerContext." + a + ".Length^" + send, c + Environment.NewLine + s.ToBase64String());
			}
            SetBuffer(s.GetBuffer(), s.Position32, send);
        }

        public void SetSettings(TcpListenerAction a)
        {
            action = a;
            if (stream == null)
            {
                // Array mode keeps the same buffer and moves the window past the bytes already
                // sent, for example offset 70 and count 30.
                SetBuffer(send, length - send);
            }
            else
            {
                send = stream.Length32 - stream.Position32;
				if (send < 4 && Logger.IsDebugEnabled)
				{
					Logger.WriteDebug("TcpListenerContext." + a + ".Length^" + send, string.Empty);
				}
                SetBuffer(stream.Position32, send);
            }
        }

        /// <summary>
        /// Waits up to the timeout for SignalAndWaitForConfirm, then acknowledges. A timeout of
        /// zero or less skips the wait and acknowledges at once.
        /// </summary>
        public void WaitAndConfirm(int timeoutMilis = 0)
        {
            if (timeoutMilis > 0) 
            { 
                mre.WaitOne(timeoutMilis);
            }
            mreConfirm.Set();
        }

        public void SignalAndWaitForConfirm(bool waitForConfirm = false)
        {
            mre.Set();
            if (waitForConfirm) 
            {
                // Blocks with no timeout until WaitAndConfirm sets the confirm event.
                mreConfirm.WaitOne();
            }
        }
    }
}
