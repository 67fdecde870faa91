namespace RSO_GIS.Properties
{
    /// <summary>
    /// Ресурсы программы (Properties/Resources.resx)
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RSO_GIS.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap stopwatch_start
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("stopwatch_start");
            }
        }
    }
}
