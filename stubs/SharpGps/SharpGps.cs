// Stand-in for SharpGis.SharpGps, the GPS receiver library: there is no receiver
// here, so Start keeps the port and the rate, Stop lets the port go, and no fix
// is ever raised.
using System;
using System.Windows.Forms;

namespace SharpGis.SharpGps
{
    public class GPSHandler
    {
        public delegate void NewGPSFixHandler(object sender, GPSEventArgs e);

        public class GPSEventArgs : EventArgs
        {
        }

#pragma warning disable 67, 414
        public event NewGPSFixHandler NewGPSFix;

        Form parent;
        string portName;
        int baudRate;
#pragma warning restore 67, 414

        public GPSHandler(Form parent)
        {
            this.parent = parent;
        }

        public void Start(string portName, int baudRate)
        {
            this.portName = portName;
            this.baudRate = baudRate;
        }

        public void Stop()
        {
            portName = null;
        }
    }
}
