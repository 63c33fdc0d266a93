/*
 * Serial port abstraction: list ports, open by name, send bytes, pause, close, and receive data
 * through DataReceived.
 */
using System;

namespace Dordavo.ASP2.Library.Services
{
    public interface IAsp2SerialPortService
    {
        event EventHandler<byte[]> DataReceived;


        void Close();
        string[] GetAvailableSerialPorts();

        void PauseComPort(int time);

        bool Open(string portName);
        void Send(byte[] data);
    }
}
