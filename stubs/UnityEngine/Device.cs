// Stand-in for Unity's device access (SystemInfo, Input's compass and gyro, Handheld): headless, reading what the host sets.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsGyroscope
        {
            get { return Host.SupportsGyroscope; }
        }
    }

    public class Compass
    {
        public bool enabled;

        public float magneticHeading
        {
            get { return Host.CompassHeading; }
        }
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public static class Input
    {
        private static readonly Compass compassDevice = new Compass();
        private static readonly Gyroscope gyroDevice = new Gyroscope();

        public static Compass compass
        {
            get { return compassDevice; }
        }

        public static Gyroscope gyro
        {
            get { return gyroDevice; }
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }
    }
}

namespace UnityEngine.Windows
{
    // Nothing is called here: the namespace only has to exist for the game's using directive
    // (which names System.IO.File explicitly beside it).
    public static class File
    {
    }
}
