// STAND-IN: not the BDI door controller, and no serial port. This class stands for the serial
// line and the BDI on it, for machines that have no serial device. It decodes each frame sent to
// it with the library's own stack, keeps the objects written to it, and answers reads from them.
using Dordavo.ASP2.Library;
using Dordavo.ASP2.Library.Layers;
using Dordavo.ASP2.Library.Messages;
using Dordavo.ASP2.Library.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace BdiStandIn
{
    public class BdiStandInSerialPortService : IAsp2SerialPortService
    {
        public const string PortName = "BDI-STAND-IN";

        /// <summary>
        /// The stand-in's error code for a read of an object that nothing was written to.
        /// </summary>
        public const ushort NothingStoredErrorCode = 0x0001;

        private readonly LayerBase protocolStack = new SyncLayer(new CrcLayer(new MessageLayer(null)));
        private readonly Dictionary<ushort, byte[]> objects = new Dictionary<ushort, byte[]>();
        private bool isOpen;

        public event EventHandler<byte[]> DataReceived;

        public void Close()
        {
            this.isOpen = false;
        }

        public string[] GetAvailableSerialPorts()
        {
            return new[] { PortName };
        }

        public bool Open(string portName)
        {
            this.isOpen = true;
            return true;
        }

        public void PauseComPort(int time)
        {
            Thread.Sleep(time);
        }

        /// <summary>
        /// Answers a WCOM with WDAT and an RCOM with RDAT or ERROR, from the address the frame was
        /// sent to, to its sender. Other and unreadable frames get no answer.
        /// </summary>
        public void Send(byte[] data)
        {
            if (!this.isOpen)
            {
                throw new InvalidOperationException("The port is not open.");
            }
            MessageBase request = null;
            if (this.protocolStack.Read(ref request, new Iterator<byte[]>(data), data.Length) != ProtocolResult.Success)
            {
                return;
            }
            MessageBase answer;
            if (request is WComMessage write)
            {
                // The payload is the object id in four hex digits, then the value.
                var objectId = ushort.Parse(Encoding.ASCII.GetString(write.RawData, 0, 4), NumberStyles.HexNumber);
                this.objects[objectId] = write.RawData.Skip(4).ToArray();
                answer = new WDatMessage();
            }
            else if (request is RComMessage read)
            {
                if (this.objects.TryGetValue(read.ObjectAddress.Value, out var value))
                {
                    answer = new RDatMessage { RawData = value };
                }
                else
                {
                    var error = new RWErrorMessage();
                    error.ErrorCode.Value = NothingStoredErrorCode;
                    answer = error;
                }
            }
            else
            {
                return;
            }
            answer.SourceAddress.Value = request.DestinationAddress.Value;
            answer.DestinationAddress.Value = request.SourceAddress.Value;
            var frame = new List<byte>();
            this.protocolStack.Write(answer, frame);
            this.DataReceived?.Invoke(this, frame.ToArray());
        }
    }
}
