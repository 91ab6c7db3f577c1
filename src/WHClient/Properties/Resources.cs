/*
 * Gives access to the application's embedded resources. One shared ResourceManager for the
 * resource set "WHClient.Properties.Resources" in this assembly is created on first use, and the
 * same manager is returned on every later call. Culture is only stored here for callers.
 */
namespace WHClient.Properties
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager _resMgr;
        private static CultureInfo _resCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return _resCulture;
            }
            set
            {
                _resCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                // Lazy creation without locking, so two threads reading it at the same moment may
                // each create a manager.
                if (object.ReferenceEquals(_resMgr, null))
                {
                    ResourceManager manager = new ResourceManager("WHClient.Properties.Resources", typeof(Resources).Assembly);
                    _resMgr = manager;
                }
                return _resMgr;
            }
        }
    }
}
