/*
 * Wraps a single System.IO.Ports serial port at 115200 baud, 8 data bits, even parity, one stop
 * bit and no handshake. It raises DataReceived with each chunk of bytes the port delivers. Chunk
 * boundaries follow the port's own events, so one protocol message can span several chunks.
 */
using System;
using System.IO.Ports;

namespace Dordavo.ASP2.Library.Services
{
    public class Asp2SerialPortService : IAsp2SerialPortService
    {
        public event EventHandler<byte[]> DataReceived;
        SerialPort serialPort = null;

        public void Close()
        {
            this.serialPort?.Close();
            if (this.serialPort != null)
            {
                // With the placeholder name, a later Open no longer treats the closed port as the
                // one it already has.
                this.serialPort.PortName = "notUsed";
            }
        }

        public string[] GetAvailableSerialPorts()
        {
            return SerialPort.GetPortNames();
        }

        public bool Open(string portName)
        {
            if (String.IsNullOrWhiteSpace(portName))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(portName));

            // Opening the port that is already open does nothing and returns true. Any other case
            // closes the current port and builds a new one.
            if(this.serialPort?.PortName == portName)
            {
                if (this.serialPort.IsOpen)
                {
                    return true;
                }
            }
            this.serialPort?.Close();
            serialPort = new SerialPort(portName)
            {
                BaudRate = 115200,
                Parity = Parity.Even,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None,
                RtsEnable = true,
                WriteTimeout = 500,
                ReadTimeout = 500,
            };
            this.serialPort.DataReceived += this.SerialPort_DataReceived;
            this.serialPort.Open();
            return this.serialPort.IsOpen;
        }

        public virtual void PauseComPort(int time)
        {
            if (serialPort == null) return;
            this.serialPort?.Close();
            // Blocks the calling thread for time milliseconds while the port is closed.
            System.Threading.Thread.Sleep(time);
            this.serialPort?.Open();
        }

        public void Send(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // On any write failure, the port is closed, reopened and written once more, and a
            // second failure propagates. If no port has been opened yet, nothing is written.
            try
            {
                this.serialPort?.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                this.serialPort?.Close();
                serialPort.Open();
                this.serialPort?.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Runs on the port's receive thread and reads everything buffered so far.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var count = this.serialPort.BytesToRead;
            var bytes = new byte[count];
            this.serialPort.Read(bytes, 0, count);
            this.DataReceived?.Invoke(this, bytes);
        }
    }

}
