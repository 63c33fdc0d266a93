using BdiStandIn;
using Dordavo.ASP2.Library;
using Dordavo.ASP2.Library.Layers;
using Dordavo.ASP2.Library.Messages;
using Dordavo.ASP2.Library.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Asp2Example
{
    /// <summary>
    /// Prints each message dispatched to it, after a prefix.
    /// </summary>
    public class PrintingHandler : IHandler
    {
        /// <summary>
        /// Put before each printed line, so the receive loop's output and each query's answer can
        /// be told apart.
        /// </summary>
        private readonly string prefix;

        public PrintingHandler(string prefix)
        {
            this.prefix = prefix;
        }

        /// <summary>
        /// Prints only the message type, with no payload.
        /// </summary>
        public void Handle(MessageBase message)
        {
            Console.WriteLine("{0}: {1}", this.prefix, message.MessageType);
        }

        public void Handle(RComMessage message)
        {
            // X4 prints the object address as four upper-case hex digits, so 0x1A shows as 001A.
            Console.WriteLine("{0}: RCOM {1:X4}", this.prefix, message.ObjectAddress.Value);
        }

        public void Handle(RDatMessage message)
        {
            Console.WriteLine("{0}: RDAT {1}", this.prefix, Encoding.ASCII.GetString(message.RawData));
        }

        public void Handle(WComMessage message)
        {
            Console.WriteLine("{0}: WCOM {1}", this.prefix, Encoding.ASCII.GetString(message.RawData));
        }

        public void Handle(WDatMessage message)
        {
            Console.WriteLine("{0}: WDAT", this.prefix);
        }

        public void Handle(RWErrorMessage message)
        {
            Console.WriteLine("{0}: ERROR {1:X4}", this.prefix, message.ErrorCode.Value);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Asp2Example <port-name>|--stand-in [OBJ=VALUE|OBJ]...   (OBJ and VALUE in hex)");
                // Exit code 2 marks a usage error; a normal run returns 0.
                return 2;
            }
            var standIn = args[0] == "--stand-in";
            IAsp2SerialPortService portService = standIn ? (IAsp2SerialPortService)new BdiStandInSerialPortService() : new Asp2SerialPortService();
            var portName = standIn ? BdiStandInSerialPortService.PortName : args[0];
            var processor = new ProtocolProcessor(portService, new SyncLayer(new CrcLayer(new MessageLayer(null))));

            Console.WriteLine("ports: {0}", string.Join(", ", processor.GetAvailableSerialPorts()));
            Console.WriteLine("open {0}: {1}", portName, processor.OpenComPort(portName));
            using (var cancel = new CancellationTokenSource())
            {
                // Not awaited: the loop keeps running and printing under the "received" prefix
                // until the token is cancelled.
                processor.ProcessDataAsync(new PrintingHandler("received"), cancel.Token);
                foreach (var argument in args.Skip(1))
                {
                    // Two parts make a write and any other count a read; for example 2000=1A
                    // writes 0x1A to object 0x2000, and 2000 reads it back.
                    var parts = argument.Split('=');
                    // Parse throws on text that is not hex or does not fit 16 bits, and only
                    // TimeoutException is caught, so such an argument ends the run.
                    var objectId = ushort.Parse(parts[0], NumberStyles.HexNumber);
                    MessageBase request;
                    if (parts.Length == 2)
                    {
                        request = Asp2MessageHelper.CreateWComMessage(Asp2Address.Bdi, objectId, ushort.Parse(parts[1], NumberStyles.HexNumber));
                    }
                    else
                    {
                        var read = new RComMessage();
                        read.SourceAddress.Value = 0x45; // Computer
                        read.DestinationAddress.Value = (byte)Asp2Address.Bdi;
                        read.ObjectAddress.Value = objectId;
                        request = read;
                    }
                    try
                    {
                        // Query sends the request and returns its answer, which is then dispatched
                        // to a handler whose prefix names the argument.
                        processor.Query(request).Dispatch(new PrintingHandler(argument + " answered"));
                    }
                    catch (TimeoutException e)
                    {
                        // A timeout is printed and the loop goes on with the next argument.
                        Console.WriteLine("{0}: {1}", argument, e.Message);
                    }
                }
                processor.SendMessage(Asp2MessageHelper.CreateBdiResetMessage(BdiCommandValues.Reset));
                processor.PauseComPort(200);
                processor.CloseCurrentComPort();
                cancel.Cancel();
            }
            // Returns 0 even when some queries timed out.
            return 0;
        }
    }
}
