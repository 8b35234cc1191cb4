namespace Antivirus.ContextMenu.CurrentThread
{
    internal class CurrentThread : ICurrentThread
    {
        public static ICurrentThread Instance => new CurrentThread();

        /// <summary>
        /// Reads and sets the cultures of the thread that reads this property, so the resources
        /// read afterwards on that thread follow them.
        /// </summary>
        public System.Globalization.CultureInfo Culture
        {
            get => System.Threading.Thread.CurrentThread.CurrentCulture;
            set => System.Threading.Thread.CurrentThread.CurrentCulture = value;
        }

        public System.Globalization.CultureInfo UICulture
        {
            get => System.Threading.Thread.CurrentThread.CurrentUICulture;
            set => System.Threading.Thread.CurrentThread.CurrentUICulture = value;
        }
    }
}
