// Stand-in for Microsoft.WindowsCE.Forms of the .NET Compact Framework:
// only the members that mToolbox uses.
namespace Microsoft.WindowsCE.Forms
{
    // the phone's on-screen keyboard; a desktop has a keyboard, so only the flag is kept
    public class InputPanel
    {
        public bool Enabled;
    }

    public class LogFont
    {
        public int Height;
        public int Escapement;
        public int Orientation;
        public string FaceName;
        public LogFontCharSet CharSet;
        public LogFontPrecision OutPrecision;
        public LogFontClipPrecision ClipPrecision;
        public LogFontQuality Quality;
        public LogFontPitchAndFamily PitchAndFamily;
    }

    public enum LogFontCharSet { Default }
    public enum LogFontPrecision { Default }
    public enum LogFontClipPrecision { Default }
    public enum LogFontQuality { ClearType }
    public enum LogFontPitchAndFamily { Default }
}
