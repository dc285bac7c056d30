namespace Common
{
    /// <summary>
    /// Contents of splash.config beside the program: the splash image file and the title label.
    /// </summary>
    public class SplashConfig
    {
        public string SplashImage { get; set; }

        public string Label { get; set; }
    }
}
