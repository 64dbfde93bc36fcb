// Stand-in for the phone's G-sensor and light-sensor library (Sensors): the sensors
// read what a user writes into gsensor.txt ("X Y Z" in m/s^2) and lightsensor.txt
// (lumens) in the program's folder, at every call; no file reads as zero.
using System;
using System.Globalization;
using System.IO;

namespace Sensors
{
    public struct GVector
    {
        public double X;
        public double Y;
        public double Z;
    }

    public interface IGSensor
    {
        GVector GetGVector();
    }

    public enum BrightnessLevel { Dark, Dim, Normal, Bright }

    public delegate void BrightnessChangedHandler(ILightSensor sender);

    public interface ILightSensor : IDisposable
    {
        BrightnessLevel Brightness { get; }
        double GetLumens();
        event BrightnessChangedHandler BrightnessChanged;
    }

    public static class GSensorFactory
    {
        public static IGSensor CreateGSensor()
        {
            return new FileGSensor();
        }
    }

    public static class LightSensorFactory
    {
        public static ILightSensor CreateLightSensor()
        {
            return new FileLightSensor();
        }
    }

    static class Readings
    {
        public static double[] Read(string fileName, int count)
        {
            double[] values = new double[count];
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(file))
            {
                string[] words = File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < count && i < words.Length; i++)
                    values[i] = double.Parse(words[i], CultureInfo.InvariantCulture);
            }
            return values;
        }
    }

    class FileGSensor : IGSensor, IDisposable
    {
        public GVector GetGVector()
        {
            double[] v = Readings.Read("gsensor.txt", 3);
            GVector g = new GVector();
            g.X = v[0];
            g.Y = v[1];
            g.Z = v[2];
            return g;
        }

        public void Dispose()
        {
        }
    }

    class FileLightSensor : ILightSensor
    {
        BrightnessLevel level;

        public event BrightnessChangedHandler BrightnessChanged;

        public FileLightSensor()
        {
            GetLumens();
        }

        public BrightnessLevel Brightness
        {
            get { return level; }
        }

        public double GetLumens()
        {
            double lumens = Readings.Read("lightsensor.txt", 1)[0];
            BrightnessLevel now = lumens < 10 ? BrightnessLevel.Dark
                : lumens < 100 ? BrightnessLevel.Dim
                : lumens < 1000 ? BrightnessLevel.Normal
                : BrightnessLevel.Bright;
            if (now != level)
            {
                level = now;
                if (BrightnessChanged != null)
                    BrightnessChanged(this);
            }
            return lumens;
        }

        public void Dispose()
        {
        }
    }
}
