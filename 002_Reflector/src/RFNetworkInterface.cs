/*
 * Wraps a native network interface for binding. Id and Name are read through from the wrapped
 * object, while IsEnabled and IsPreferred are local copies taken at construction. Every setter
 * raises change notifications.
 */
using ZaltefenWPFObjects;
using RFServerWrapper;

namespace Reflector
{
    public class RFNetworkInterface : ZaltefenBaseClass
    {
        #region Fields
        private bool _IsEnabled = true;

        private bool _IsPreferred;
        #endregion Fields

        #region Properties
        public string Id
        {
            // Returns null while no native interface is set, as Name does.
            get { return (NativeInterface != null ? NativeInterface.Id : null); }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public bool IsPreferred
        {
            get { return _IsPreferred; }
            set
            {
                _IsPreferred = value;
                NotifyPropertyChanged("IsPreferred");
            }
        }

        public string Name
        {
            get { return (NativeInterface != null ? NativeInterface.Name : null); }
        }

        public RFWinNetworkInterface NativeInterface
        {
            get { return _NativeInterface; }
            set
            {
                _NativeInterface = value;
                NotifyPropertyChanged("NativeInterface");
                // Id and Name are derived from this value, so they are announced as changed along
                // with it.
                NotifyPropertyChanged("Id");
                NotifyPropertyChanged("Name");
            }
        }
        private RFWinNetworkInterface _NativeInterface;
        #endregion Properties

        #region Constructor
        public RFNetworkInterface(RFWinNetworkInterface nativeInterface)
        {
            NativeInterface = nativeInterface;
            // The constructor reads the argument directly, so a null argument throws here. The
            // setters of these two properties only change this object, not the native interface.
            IsEnabled = nativeInterface.IsIncluded;
            IsPreferred = nativeInterface.IsPriority;
        }
        #endregion Constructor
    }
}
