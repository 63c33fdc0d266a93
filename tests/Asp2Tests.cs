/*
 * xUnit tests for the ASP2 library: framing and sending, the background receive loop, Query, the
 * message helpers, CRC, hex field decoding, payload size buckets and frame checks by the stack.
 * FakePort stands in for the serial service: it records each send, raises DataReceived on demand
 * and, when Answer is set, replies to every send. RecordingHandler turns each dispatched message
 * into a string in a BlockingCollection, so a test can wait for it with a timeout. Frames are
 * built and judged by the same sync-CRC-message stack through Frame and RDat.
 */
using Dordavo.ASP2.Library;
using Dordavo.ASP2.Library.Fields;
using Dordavo.ASP2.Library.Layers;
using Dordavo.ASP2.Library.Messages;
using Dordavo.ASP2.Library.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Dordavo.Tests
{
    public class Asp2Tests
    {
        [Fact]
        public void SendMessageHandsThePortTheFramedMessage()
        {
            var port = new FakePort();
            var message = new RComMessage();
            message.SourceAddress.Value = 0x45;
            message.DestinationAddress.Value = (byte)Asp2Address.Bdi;
            message.ObjectAddress.Value = 0x1234;

            new ProtocolProcessor(port, NewStack()).SendMessage(message);

            // The frame runs from STX (0x02) to ETX (0x03); 0x45 is ASCII 'E', the object address
            // 1234 appears as hex text, and the four characters before ETX are the CRC that
            // StackReadJudgesTheFrame alters.
            Assert.Equal("\u0002ECR012344D4B\u0003", Text(port.Sent.Single()));
        }

        [Fact]
        public void ProcessDataAsyncDispatchesAFrameThatArrivesInChunks()
        {
            var port = new FakePort();
            var handler = new RecordingHandler();
            var frame = RDat("001A");
            using (var cancel = new CancellationTokenSource())
            {
                new ProtocolProcessor(port, NewStack()).ProcessDataAsync(handler, cancel.Token);
                // The first five bytes are raised alone and the rest 50 ms later, so the loop
                // meets an incomplete frame and must keep those bytes until the rest arrives.
                port.Raise(frame.Take(5).ToArray());
                Thread.Sleep(50);
                port.Raise(frame.Skip(5).ToArray());

                // TryTake waits up to two seconds and returns false if nothing has been dispatched
                // by then.
                Assert.True(handler.Received.TryTake(out var received, 2000));
                Assert.Equal("RDAT 001A", received);
                cancel.Cancel();
            }
        }

        [Fact]
        public void ProcessDataAsyncKeepsEveryGoodFrameInOrder()
        {
            var first = RDat("0001");
            var second = RDat("0002");
            var badCrc = (byte[])first.Clone();
            // The second-to-last byte is the last CRC digit before ETX; swapping '0' and '1'
            // changes it whatever its value.
            badCrc[badCrc.Length - 2] = (byte)(badCrc[badCrc.Length - 2] == '0' ? '1' : '0');
            var both = new[] { "RDAT 0001", "RDAT 0002" };

            // Chunks queued back to back, before the loop wakes.
            Assert.Equal(new[] { "RDAT 0001" }, Receive(1, first.Take(3).ToArray(), first.Skip(3).Take(4).ToArray(), first.Skip(7).ToArray()));
            // A stray byte, then a frame.
            Assert.Equal(new[] { "RDAT 0001" }, Receive(1, new byte[] { 0x55 }.Concat(first).ToArray()));
            // Two frames in one chunk.
            Assert.Equal(both, Receive(2, first.Concat(second).ToArray()));
            // A broken CRC, then a good frame.
            Assert.Equal(new[] { "RDAT 0002" }, Receive(1, badCrc.Concat(second).ToArray()));
            // A frame with the STX of the next, then the rest of the next.
            Assert.Equal(both, Receive(2, first.Concat(second.Take(1)).ToArray(), second.Skip(1).ToArray()));
            // A 256-byte payload, whose size byte names the 256 bucket.
            var big = new string('A', 256);
            // DecodePayloadSize maps 0x7D to 256, so this payload fills its bucket exactly, and
            // the assertion checks that all 256 characters come back.
            Assert.Equal(new[] { "RDAT " + big }, Receive(1, RDat(big)));
        }

        [Fact]
        public void QueryReturnsTheAnswerOrTimesOut()
        {
            var port = new FakePort();
            var processor = new ProtocolProcessor(port, NewStack());
            using (var cancel = new CancellationTokenSource())
            {
                var handler = new RecordingHandler();
                processor.ProcessDataAsync(handler, cancel.Token);
                var read = new RComMessage();

                // With no Answer set nothing replies, so Query gives up after the 200 passed in.
                Assert.Throws<TimeoutException>(() => processor.Query(read, 200));

                // A message parsed before the query is not its answer. The handler sees it just
                // before it is queued, so the short sleep lets the queueing finish.
                port.Raise(RDat("0001"));
                Assert.True(handler.Received.TryTake(out _, 2000));
                Thread.Sleep(50);
                // FakePort raises this reply inside Send, on the caller's thread, so it arrives
                // while Query is still sending; the next line shows Query still returns it.
                port.Answer = RDat("001A");
                // IsType both asserts the answer's type and casts it for the next check.
                var answer = Assert.IsType<RDatMessage>(processor.Query(read));
                Assert.Equal("001A", Text(answer.RawData));
                cancel.Cancel();
            }
        }

        [Fact]
        public void HelpersBuildTheBdiCommandFrames()
        {
            Assert.Equal("\u0002ECW8000014040000FC9B\u0003",
                Text(Frame(Asp2MessageHelper.CreateBdiResetMessage(BdiCommandValues.Reset))));
            Assert.Equal("\u0002ECW600002000ABDE27\u0003",
                Text(Frame(Asp2MessageHelper.CreateWComMessage(Asp2Address.Bdi, 0x2000, Encoding.ASCII.GetBytes("AB")))));
            Assert.Equal("\u0002ECW800002000001AABA8\u0003",
                Text(Frame(Asp2MessageHelper.CreateWComMessage(Asp2Address.Bdi, 0x2000, (ushort)0x1A))));
        }

        [Fact]
        public void OpenWithAnEmptyPortNameThrows()
        {
            // Uses the real serial service, not FakePort, since the check on the name belongs to
            // it.
            Assert.Throws<ArgumentException>(() => new Asp2SerialPortService().Open(""));
        }

        [Fact]
        public void Crc16GivesTheCheckValue()
        {
            // "123456789" with initial value 0xFFFF is the usual CRC check input; the fixed result
            // pins the whole computation.
            Assert.Equal(0x4C06, new Crc16(0xC867).Compute("123456789", 0xFFFF));
        }

        [Theory]
        [InlineData("b", ProtocolResult.Success, 11)]
        [InlineData("B", ProtocolResult.Success, 11)]
        [InlineData("g", ProtocolResult.ProtocolError, 0)]
        public void ByteFieldDecodesHexDigits(string ascii, ProtocolResult expected, byte value)
        {
            // 'b' and 'B' both give 11; 'g' is no hex digit, so Read reports ProtocolError and
            // Value keeps its default 0.
            var field = new ByteField();

            Assert.Equal(expected, field.Read(new Iterator<byte[]>(Encoding.ASCII.GetBytes(ascii)), 1));
            Assert.Equal(value, field.Value);
        }

        [Fact]
        public void PayloadSizeEncodesInBucketsAndDecodes()
        {
            // Sizes up to 75 encode as 0x30 plus the size: 0x30 + 75 = 0x7B, and 0x35 decodes to
            // 5. Larger sizes take the codes 0x7C to 0x7F, where 0x7D decodes to 256, not to the
            // 200 that encoded it. Sizes above 1024 and codes above 0x7F throw.
            Assert.Equal(0x7B, PayloadSizeHelper.EncodeSize(75));
            Assert.Equal(0x7C, PayloadSizeHelper.EncodeSize(76));
            Assert.Equal(0x7D, PayloadSizeHelper.EncodeSize(200));
            Assert.Equal(0x7E, PayloadSizeHelper.EncodeSize(512));
            Assert.Equal(0x7F, PayloadSizeHelper.EncodeSize(1024));
            Assert.Throws<ArgumentOutOfRangeException>(() => PayloadSizeHelper.EncodeSize(1025));
            Assert.Equal(5, PayloadSizeHelper.DecodePayloadSize(0x35));
            Assert.Equal(256, PayloadSizeHelper.DecodePayloadSize(0x7D));
            Assert.Throws<ArgumentOutOfRangeException>(() => PayloadSizeHelper.DecodePayloadSize(0x80));
        }

        /// <summary>
        /// Each case changes one thing in the good frame: the start byte becomes 'X', the frame is
        /// cut short, the last CRC digit changes, a CRC digit becomes non-hex (ProtocolError, not
        /// CrcError), or the message id 'R' becomes 'X'.
        /// </summary>
        [Theory]
        [InlineData("\u0002ECR012344D4B\u0003", ProtocolResult.Success)]
        [InlineData("XECR012344D4B\u0003", ProtocolResult.ProtocolError)]
        [InlineData("\u0002ECR012344D", ProtocolResult.NotEnoughData)]
        [InlineData("\u0002ECR012344D4C\u0003", ProtocolResult.CrcError)]
        [InlineData("\u0002ECR012344DXB\u0003", ProtocolResult.ProtocolError)]
        [InlineData("\u0002ECX012344D4B\u0003", ProtocolResult.UnknownMessageId)]
        public void StackReadJudgesTheFrame(string frame, ProtocolResult expected)
        {
            MessageBase message = null;
            var bytes = Encoding.ASCII.GetBytes(frame);

            Assert.Equal(expected, NewStack().Read(ref message, new Iterator<byte[]>(bytes), bytes.Length));
        }

        private static LayerBase NewStack()
        {
            // A new stack on each call, so no test shares a stack instance with another.
            return new SyncLayer(new CrcLayer(new MessageLayer(null)));
        }

        private static byte[] Frame(MessageBase message)
        {
            var bytes = new List<byte>();
            Assert.Equal(ProtocolResult.Success, NewStack().Write(message, bytes));
            return bytes.ToArray();
        }

        private static byte[] RDat(string data)
        {
            var message = new RDatMessage { RawData = Encoding.ASCII.GetBytes(data) };
            // An answer runs from the BDI to 0x45, the reverse of the requests in these tests.
            message.SourceAddress.Value = (byte)Asp2Address.Bdi;
            message.DestinationAddress.Value = 0x45;
            return Frame(message);
        }

        private static string Text(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Raises the chunks before the receive loop starts, then collects what reaches the handler.
        /// </summary>
        private static List<string> Receive(int expected, params byte[][] chunks)
        {
            var port = new FakePort();
            var processor = new ProtocolProcessor(port, NewStack());
            var handler = new RecordingHandler();
            // The chunks are raised before ProcessDataAsync starts, so these cases pass only if
            // the processor keeps bytes that arrive before its loop runs.
            foreach (var chunk in chunks)
            {
                port.Raise(chunk);
            }
            var received = new List<string>();
            using (var cancel = new CancellationTokenSource())
            {
                processor.ProcessDataAsync(handler, cancel.Token);
                // Stops at the expected count, or after two seconds with nothing new, so a lost
                // frame gives a shorter list instead of a hang.
                while (received.Count < expected && handler.Received.TryTake(out var item, 2000))
                {
                    received.Add(item);
                }
                cancel.Cancel();
            }
            return received;
        }

        /// <summary>
        /// Records what is sent and raises Answer, when set, as the reply to each send.
        /// </summary>
        private sealed class FakePort : IAsp2SerialPortService
        {
            public event EventHandler<byte[]> DataReceived;

            /// <summary>
            /// The bytes of each send, in the order sent.
            /// </summary>
            public List<byte[]> Sent { get; } = new List<byte[]>();

            public byte[] Answer { get; set; }

            public void Raise(byte[] bytes)
            {
                this.DataReceived?.Invoke(this, bytes);
            }

            public void Send(byte[] data)
            {
                this.Sent.Add(data);
                // Answer is raised before Send returns; left null, a send gets no reply.
                if (this.Answer != null)
                {
                    this.Raise(this.Answer);
                }
            }

            public void Close()
            {
            }

            public string[] GetAvailableSerialPorts()
            {
                return new string[0];
            }

            public void PauseComPort(int time)
            {
            }

            public bool Open(string portName)
            {
                return true;
            }
        }

        private sealed class RecordingHandler : IHandler
        {
            /// <summary>
            /// Lets the test thread wait for handler calls made by the receive loop.
            /// </summary>
            public BlockingCollection<string> Received { get; } = new BlockingCollection<string>();

            public void Handle(MessageBase message)
            {
                // Marks any message that reaches this general overload.
                this.Received.Add("other");
            }

            public void Handle(RComMessage message)
            {
                this.Received.Add("RCOM");
            }

            public void Handle(RDatMessage message)
            {
                this.Received.Add("RDAT " + Text(message.RawData));
            }

            public void Handle(WComMessage message)
            {
                this.Received.Add("WCOM");
            }

            public void Handle(WDatMessage message)
            {
                this.Received.Add("WDAT");
            }

            public void Handle(RWErrorMessage message)
            {
                this.Received.Add("ERROR");
            }
        }
    }
}
