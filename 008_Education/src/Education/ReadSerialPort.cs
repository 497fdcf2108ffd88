/*
 * A Grasshopper component that opens a COM port, collects incoming text in the background and
 * outputs the latest non-blank line. Each solve checks the inputs and then opens, keeps or closes
 * the port. The port's DataReceived handler runs on another thread: it splits text into lines,
 * stores the last complete one and schedules a delayed recompute so the next solve outputs it. The
 * partial-line buffer and the latest message are shared between threads under one lock. Removal
 * from the document or disposal closes the port and drops any pending timer.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.Threading;
using MatchFEM.Licensing;
using Grasshopper.Kernel;

namespace Education
{
    public class ReadSerialPort : MatchFEMBaseComponent, IDisposable
    {
        private SerialPort serialPort;
        /// <summary>
        /// These hold the settings of the open port. CloseSerialPort resets them to empty and 0, so
        /// the next solve treats any inputs as changed and reopens the port.
        /// </summary>
        private string currentPortName = string.Empty;
        private int currentBaudRate = 0;
        private bool isReading = false;
        private Timer expireTimer;
        /// <summary>
        /// Holds text received after the last line break and carries it across DataReceived events
        /// until its line completes.
        /// </summary>
        private StringBuilder messageBuffer = new StringBuilder();
        private string latestCompleteMessage = string.Empty;
        private readonly object messageLock = new object();

        public ReadSerialPort()
            : base("Read Serial Port", "Read Serial Port", "Read messages from a serial port", "MatchFEM", "09 MatchEdu")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Port Number", "PN", "Serial port number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Baud Rate", "BR", "Define the baud rate (9600,19200,38400,57600,74880,115200,230400,250000,500000,1000000,2000000)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Read Messages", "RM", "Turn true to start reading messages from a serial port", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Port Messages", "PM", "Received serial port messages", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            int portNumber = 0;
            int baudRate = 0;
            bool startReading = false;
            if (!DA.GetData(0, ref portNumber)) return;
            if (!DA.GetData(1, ref baudRate)) return;
            if (!DA.GetData(2, ref startReading)) return;

            // Port number 3 becomes "COM3". Whether that port exists is only found out when
            // OpenSerialPort tries to open it.
            string portName = $"COM{portNumber}";
            List<int> commonBaudRates = new List<int> { 9600, 19200, 38400, 57600, 74880, 115200, 230400, 250000, 500000, 1000000, 2000000 };

            // A rate outside the list closes any open port and outputs nothing. For example,
            // 115201 is rejected while 115200 is accepted.
            if (!commonBaudRates.Contains(baudRate))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The baud rate is not a standard value, please read input description");
                CloseSerialPort();
                return;
            }

            bool portChanged = (portName != currentPortName || baudRate != currentBaudRate);

            if (startReading)
            {
                // The port is reopened only if the port or rate changed or reading was off;
                // otherwise the running port is kept. A failed open leaves the settings reset, so
                // the next solve tries again.
                if (portChanged || !isReading)
                {
                    CloseSerialPort();
                    if (OpenSerialPort(portName, baudRate))
                    {
                        currentPortName = portName;
                        currentBaudRate = baudRate;
                        isReading = true;
                    }
                }

                // The lock is needed because the DataReceived handler may be writing the message
                // on another thread at the same moment.
                lock (messageLock)
                {
                    DA.SetData(0, latestCompleteMessage);
                }
            }
            else
            {
                CloseSerialPort();
                isReading = false;
            }
        }

        /// <summary>
        /// Attaches both handlers before Open and raises DTR and RTS. On any exception it returns
        /// false with a warning, which leaves reading off.
        /// </summary>
        private bool OpenSerialPort(string portName, int baudRate)
        {
            try
            {
                serialPort = new SerialPort(portName, baudRate);
                serialPort.DataReceived += SerialPort_DataReceived;
                serialPort.ErrorReceived += SerialPort_ErrorReceived;
                serialPort.ReadTimeout = 500;
                serialPort.WriteTimeout = 500;
                serialPort.DtrEnable = true;
                serialPort.RtsEnable = true;
                serialPort.Open();

                // 清空可能存在的初始垃圾数据
                if (serialPort.BytesToRead > 0) serialPort.DiscardInBuffer();
                return true;
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to open port: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Unhooks, closes and disposes the port, then forgets its settings and any partial line.
        /// Errors become an Error message instead of propagating, and the last complete message is
        /// kept.
        /// </summary>
        private void CloseSerialPort()
        {
            try
            {
                if (serialPort != null)
                {
                    if (serialPort.IsOpen)
                    {
                        serialPort.DataReceived -= SerialPort_DataReceived;
                        serialPort.ErrorReceived -= SerialPort_ErrorReceived;
                        serialPort.Close();
                    }
                    serialPort.Dispose();
                    serialPort = null;
                }
                currentPortName = string.Empty;
                currentBaudRate = 0;
                lock (messageLock)
                {
                    messageBuffer.Clear();
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error closing port: {ex.Message}");
            }
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialPort sp = (SerialPort)sender;
                string newData = sp.ReadExisting();

                lock (messageLock)
                {
                    messageBuffer.Append(newData);
                    // CR and LF are split separately, so a CRLF pair leaves an empty entry. For
                    // example, "12\r\n3" gives ["12","","3"]: "12" becomes the message, "" is
                    // skipped and "3" stays as the unfinished tail.
                    string[] lines = messageBuffer.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.None);

                    for (int i = 0; i < lines.Length - 1; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(lines[i]))
                        {
                            latestCompleteMessage = lines[i].Trim();
                            // Each call replaces the previous timer, so lines that arrive close
                            // together usually lead to a single recompute that shows the last of
                            // them.
                            ExpireSolutionDelayed();
                        }
                    }

                    messageBuffer.Clear();
                    if (lines.Length > 0)
                    {
                        messageBuffer.Append(lines[lines.Length - 1]);
                    }
                }
            }
            catch (Exception) { }
        }

        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e) { }

        /// <summary>
        /// Waits 10 ms on a one-shot thread-pool timer, then has the document schedule a solution 5
        /// ms later that expires this component. This moves the update from the serial thread into
        /// Grasshopper's solution cycle.
        /// </summary>
        private void ExpireSolutionDelayed()
        {
            expireTimer?.Dispose();
            expireTimer = new Timer(_ =>
            {
                if (OnPingDocument() != null)
                {
                    OnPingDocument().ScheduleSolution(5, doc => { ExpireSolution(false); });
                }
            }, null, 10, Timeout.Infinite);
        }

        /// <summary>
        /// Closes the port when the component is deleted, so the port is not left open.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            CloseSerialPort();
            expireTimer?.Dispose();
            base.RemovedFromDocument(document);
        }

        public void Dispose()
        {
            CloseSerialPort();
            expireTimer?.Dispose();
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ReadPort;
        public override Guid ComponentGuid => new Guid("EAAD8214-9EAA-4CFB-88E5-09FB9767D949");
    }
}
