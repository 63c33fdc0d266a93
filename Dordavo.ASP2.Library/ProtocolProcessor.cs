/*
 * Runs the receive and send sides of a serial protocol. The serial service's data events queue raw
 * chunks and set an event. A background listener loop appends those chunks to a buffer and parses
 * it repeatedly through the layer stack. It dispatches each decoded message to the handler, queues
 * it and drops the consumed bytes. Sending encodes a message through the same stack, and Query
 * also waits for the next message the listener parses.
 */
using Dordavo.ASP2.Library.Layers;
using Dordavo.ASP2.Library.Messages;
using Dordavo.ASP2.Library.Services;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dordavo.ASP2.Library
{
    public class ProtocolProcessor
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        public ProtocolProcessor(IAsp2SerialPortService asp2SerialPortService, LayerBase protocolStack)
        {
            this.asp2SerialPortService = asp2SerialPortService;
            // The handler is subscribed in the constructor, so chunks that arrive before
            // ProcessDataAsync starts are queued and parsed once the listener runs.
            asp2SerialPortService.DataReceived += (sender, bytes) =>
            {
                var strbuilder = new StringBuilder();
                foreach (var b in bytes)
                {
                    strbuilder.AppendFormat("0x{0:X2} ", b);
                }
                Logger.Trace("Received: {0}", strbuilder.ToString());
                Logger.Trace("Received");
                concurrentQueue.Enqueue(bytes);
                dataReceivedEvent.Set();
            };
            this.protocolStack = protocolStack;
        }
        public virtual Task ProcessDataAsync(IHandler handler, CancellationToken cancellationToken)
        {
            // If the token is already cancelled, Task.Run returns a cancelled task without running
            // the loop. Later cancellation ends the loop when the wait or the delay throws
            // OperationCanceledException.
            return Task.Run(() => Listen(handler, cancellationToken), cancellationToken);
        }

        private async Task Listen(IHandler handler, CancellationToken cancellationToken)
        {
            // Holds bytes received but not yet consumed. Only the listener loop uses this list.
            var bytes = new List<byte>();
            while (!cancellationToken.IsCancellationRequested)
            {
                MessageBase message = null;
                // One spare byte after the buffer lets the iterator step past the last byte read,
                // so its index is the count of bytes the parse went through.
                var iterator = new Iterator<byte[]>(bytes.Concat(new byte[1]).ToArray());
                // Each pass parses the whole buffer from its start. All layers share this
                // iterator, so its final index marks where parsing stopped.
                var result = this.protocolStack.Read(ref message, iterator, bytes.Count);
                if (result == ProtocolResult.Success)
                {
                    message.Dispatch(handler);
                    // Every decoded message is queued here and signalled. Only Query empties this
                    // queue.
                    receivedMessages.Enqueue(message);
                    messageReceivedEvent.Set();
                    var consumedBytes = iterator.CurrentIndex;
                    bytes.RemoveRange(0, consumedBytes);
                }
                else if (result == ProtocolResult.NotEnoughData)
                {
                    Logger.Trace("Waiting for data");
                    // Blocks until a data event arrives, or throws when the token is cancelled.
                    dataReceivedEvent.Wait(cancellationToken);
                    Logger.Trace("Got data listener");
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // Reset comes before the dequeue, so a chunk arriving afterwards sets the
                        // event again and is not missed. Every queued chunk is taken per wakeup.
                        dataReceivedEvent.Reset();
                        byte[] newBytes;
                        while (this.concurrentQueue.TryDequeue(out newBytes))
                        {
                            bytes.AddRange(newBytes);
                        }
                    }
                }
                else
                {
                    // For any other result, the bytes up to where the parse stopped are discarded
                    // before the next attempt.
                    var consumedBytes = iterator.CurrentIndex;
                    bytes.RemoveRange(0, consumedBytes);
                    Logger.Trace(result.ToString() + " Remove consumedBytes: " + consumedBytes.ToString());
                }
                // The short delay yields between parse passes.
                await Task.Delay(1, cancellationToken);

            }
        }

        /// <summary>
        /// When encoding fails, nothing is sent and no error is reported.
        /// </summary>
        public virtual void SendMessage(MessageBase message)
        {
            var byteList = new List<byte>();
            var result = this.protocolStack.Write(message, byteList);
            if (result == ProtocolResult.Success)
            {
                this.asp2SerialPortService.Send(byteList.ToArray());
            }
        }

        public virtual string[] GetAvailableSerialPorts()
        {
            return this.asp2SerialPortService.GetAvailableSerialPorts();
        }

        /// <summary>
        /// Exceptions from the service's Open, such as one for a blank port name, reach the caller.
        /// </summary>
        public virtual ConnectionStatus OpenComPort(string portName)
        {
            if (this.asp2SerialPortService.Open(portName))
            {
                return ConnectionStatus.connected;
            }
            else
            {
                return ConnectionStatus.disconnected;
            }
        }

        /// <summary>
        /// Any exception from closing is swallowed.
        /// </summary>
        public virtual void CloseCurrentComPort()
        {
            try
            {
                this.asp2SerialPortService.Close();
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Delegates to the service, which closes the port, sleeps and reopens it on the calling
        /// thread.
        /// </summary>
        public virtual void PauseComPort(int time)
        {
            this.asp2SerialPortService.PauseComPort(time);
        }


        private IAsp2SerialPortService asp2SerialPortService;
        private LayerBase protocolStack;
        /// <summary>
        /// Raw chunks passed from the serial receive thread to the listener.
        /// </summary>
        private ConcurrentQueue<byte[]> concurrentQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Manual reset: it stays set until the listener resets it, so no signal is lost while the
        /// listener is parsing.
        /// </summary>
        private ManualResetEventSlim dataReceivedEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// Auto reset: one successful wait in Query consumes the signal.
        /// </summary>
        private AutoResetEvent messageReceivedEvent = new AutoResetEvent(false);
        private ConcurrentQueue<MessageBase> receivedMessages = new ConcurrentQueue<MessageBase>();

        /// <summary>
        /// The reply is whichever message the listener parses next after this send, so unrelated
        /// traffic can be returned as the response. The listener must be running, or this always
        /// times out. A message the stack cannot encode is not sent, and throws.
        /// </summary>
        public virtual MessageBase Query(MessageBase messageToSend, int timeout = 1500)
        {
            var bytes = new List<byte>();
            var result = this.protocolStack.Write(messageToSend, bytes);
            if (result != ProtocolResult.Success)
            {
                throw new ApplicationException(String.Format("Could not encode the message: {0}", result));
            }
            var strbuilder = new StringBuilder();
            foreach (var b in bytes)
            {
                strbuilder.AppendFormat("0x{0:X2} ", b);
            }
            Logger.Trace("Sending: {0}", strbuilder.ToString());
            // Messages parsed before this send are dropped, and Reset comes before Send, so
            // neither an earlier message nor its signal satisfies this wait.
            MessageBase earlier;
            while (this.receivedMessages.TryDequeue(out earlier))
            {
            }
            this.messageReceivedEvent.Reset();
            this.asp2SerialPortService.Send(bytes.ToArray());
            // Listen enqueues the message before it sets the event, so after a successful wait the
            // queue already holds it.
            if (messageReceivedEvent.WaitOne(timeout))
            {
                MessageBase response;
                if (!this.receivedMessages.TryDequeue(out response))
                {
                    throw new ApplicationException("Could not dequeue message from the received messages");
                }
                return response;
            }
            else
            {
                throw new TimeoutException(String.Format("No response within {0} ms", timeout));
            }
        }

    }
}
